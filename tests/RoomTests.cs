using Example;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class RoomTests
    {
        readonly ITestOutputHelper o;
        public RoomTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Dbg()
        {
            using var h = new Harness();
            h.Server.Save["endstart"] = "2";
            h.Boot();
            o.WriteLine(h.Do("click ui_opg1/opbt0/Button"));
            o.WriteLine(h.Do("wait 3")); o.WriteLine("SEND:" + h.Do("send showmain")); o.WriteLine(string.Join("\n", Engine.Errors));
            o.WriteLine(string.Join("\n", h.Server.Snapshot().Select(r => r.FileName)));
            o.WriteLine(string.Join("\n", Engine.Errors)); o.WriteLine(h.Tree());
            var g = h.Player.Game; var T = typeof(gamestart); var bf = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Instance;
            var sf = (mydic)T.GetField("sf", bf).GetValue(g); var tf = (mydic)T.GetField("tf", bf).GetValue(g);
            o.WriteLine("fish=" + sf["fish"] + " endstart=" + sf["endstart"] + " creatdone=" + T.GetField("creatdone", bf).GetValue(g) + " ongetpost=" + T.GetField("ongetpost", bf).GetValue(g) + " tfsf=" + tf["sf"].Length);
            o.WriteLine("faceimg=" + string.Join(",", ((System.Collections.Generic.Dictionary<string,Sprite>)T.GetField("faceimg", bf).GetValue(g)).Keys) + " scriptnum=" + T.GetField("scriptnum", bf).GetValue(g) + " spritenum=" + T.GetField("spritenum", bf).GetValue(g)+ " myarr=" + string.Join("|", (System.Collections.Generic.List<string>)T.GetField("myarr", bf).GetValue(g)));
        }
    }
}
