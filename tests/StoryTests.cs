// J7 start the game, J8 story scripts, J9 name the heroine, J10 create or keep characters.
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        // Boots to the title with the save's fields set, then starts the game as the player does.
        static Harness Start(params (string key, string value)[] save)
        {
            var h = new Harness();
            foreach (var (k, v) in save) h.Server.Save[k] = v;
            h.Boot();
            h.Player.Settle();
            h.Do("click ui_opg1/opbt0/Button");
            h.Player.Settle();
            return h;
        }

        [Fact]
        public void Dbg()
        {
            using var h = Start();
            System.Console.WriteLine(string.Join(",", h.Server.Snapshot().Select(r => r.FileName)) + " endstart=" + gamestart.sf["endstart"] + " arr=" + string.Join("|", gamestart.myarr.Take(12)) + " sn=" + gamestart.spritenum + " " + string.Join("\n", UnityEngine.Engine.Errors));
        }
    }
}
