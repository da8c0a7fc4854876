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
            h.Do("click ui_opg1/opbt0/Button");
            foreach (var c in new[] { "click ui_main/ui_mainbt1", "click ui_listbt0", "tap bodybox", "click ui_talk", "click ui_sys/Button0", "click ui_talk" })
                o.WriteLine("> " + c + "\n" + h.Do(c));
            o.WriteLine(h.Tree());
            o.WriteLine(string.Join("\n", h.Server.Snapshot().Select(r => r.FileName)));
            o.WriteLine(string.Join("\n", Engine.Errors));
        }
    }
}
