// J31 endings: rank board, love choice, settlement, keep dialog, end shop; the rules they rest on.
using Example;
using Newtonsoft.Json;
using StandIn;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    public class EndingTests
    {
        // Boots with the ending save (data/sfend.json) changed by set, and starts the game from the title.
        static Harness Start(Action<Dictionary<string, string>> set = null)
        {
            var h = new Harness();
            // Laid over the save before set runs, so a test's own changes win over the ending
            // data.
            foreach (var kv in GameServer.ReadFlat("sfend.json")) h.Server.Save[kv.Key] = kv.Value;
            set?.Invoke(h.Server.Save);
            h.Boot();
            h.Do("click ui_opg1/opbt0/Button");
            return h;
        }

        static int Kept(Dictionary<string, string> s)
        {
            int j = 0;
            // Walks item1_1, item1_2, ... up to the first missing or empty value and counts every
            // value that is not "-1". For example, "3", "-1", "5", then "" gives 2.
            for (int i = 1; s.GetValueOrDefault("item1_" + i, "") is var v && v != ""; i++) if (v != "-1") j++;
            return j;
        }

        static bool Clickable(string path) => Player.Find(path).GetComponent<Button>().Clickable;
        /// <summary>
        /// The d field of the JSON the request posted as data.
        /// </summary>
        static string D(Received r) => JsonConvert.DeserializeObject<Dictionary<string, string>>(r.Form["data"])["d"];

        [Fact]
        public void EndingRunsFromTheRankBoardToTheTitle()
        {
            int k = 0;
            // The box holds two more than are kept, so keeping the partner shows k + 1 of k + 2.
            using var h = Start(s => { k = Kept(s); s["keepbox"] = (k + 2).ToString(); });
            h.Do("click screentouch");
            Assert.Equal("林子衡", Text("ui_endrank/Text1/ui_text1"));
            Assert.Equal("蘇景行", Text("ui_endrank/Text3/ui_text2"));
            Assert.Equal("白雲", Text("ui_endrank/Text3/ui_text3"));
            // Distinct folds repeated posts; the trophies come as 32, then 34.
            Assert.Equal(new[] { "32", "34" }, h.Posted("gettro.php").Select(r => JsonConvert.DeserializeObject<Dictionary<string, string>>(r.Form["data"])["b"]).Distinct());
            h.Do("click ui_endrank");
            h.Do("click screentouch");
            h.Do("click screentouch");
            Assert.Null(Player.Find("ui_endcha/ui_mainbt2"));
            h.Do("click ui_endcha/ui_mainbt3");
            Assert.Equal("你走向了其中一人。", Text("ui_talk/image/Text0"));
            h.Do("click screentouch");
            h.Do("click screentouch");
            // The single endlove post names character 3, the one whose button was chosen.
            Assert.Equal("3", D(h.Posted("endlove.php").Single()));
            Assert.Equal("「白雲」住進了收藏箱。在背包裡可以看到。", Text("ui_alert/button/Image/Text"));
            h.Do("click ui_alert/button");
            h.Player.Settle(30);
            // The client has the new money first; the server's save has it after the next tap.
            Assert.Equal("2220", gamestart.sf["money"]);
            h.Do("click screentouch");
            Assert.Equal("2220", h.Server.Save["money"]);
            Assert.Equal($"收藏箱：{k + 1}/{k + 2}", Text("ui_recokeep/Image/Text1"));
            h.Do("click ui_recokeep/ui_mainbt1");
            h.Do("click ui_recokeep/ui_mainbt2");
            Assert.Null(Player.Find("ui_recokeep/ui_mainbt2/Image"));
            Assert.Equal("收藏券：1", Text("ui_recokeep/Image/Text"));
            h.Do("click ui_recokeep/enterbt");
            Assert.Equal("1、0", D(h.Posted("recokeep.php").Single()));
            Assert.NotNull(Player.Find("ui_opg1"));
            // After recokeep, endstart is back to "0", item3_3 is "1" and two more items are kept
            // than before.
            Assert.Equal(("0", "1", k + 2), (h.Server.Save["endstart"], h.Server.Save["item3_3"], Kept(h.Server.Save)));
            h.NoErrors();
        }

        // Each character in play earns its enyi x50, x10 or x5 by its ending ("4" or none: as it is), the partner twice that;
        // one out of play (equit 2) gets no card; each card's popup leaves by itself (its animation calls endp); the ending's post pays the server the same.
        [Theory]
        [InlineData("1,4,2", "3,9,7", "2", "2", 150 + 18, 2)]
        [InlineData("2,3,", "7,4,5", "1", "1", 140 + 20 + 5, 3)]
        public void SettlementMultipliesEachEndingAndDoublesThePartner(string ends, string enyi, string equit3, string partner, int gain, int cards)
        {
            // Worked rows. First: 3 x 50 for character 1; character 2's 9 as is, doubled as
            // partner to 18; character 3 is out (equit 2). That gives 168 and two cards. Second:
            // character 1's 7 x 10 doubled as partner to 140; character 2's 4 x 5 = 20; character
            // 3's 5 as is. That gives 165 and three cards.
            int m0 = 0;
            using var h = Start(s =>
            {
                s["event"] = GameServer.ReadScript("scripts/main.ks");
                m0 = int.Parse(s["money"]);
                // In the second row the third ending splits to "", the "none" case.
                for (int i = 1; i <= 3; i++) { s["cha" + i + "_end"] = ends.Split(',')[i - 1]; s["cha" + i + "_enyi"] = enyi.Split(',')[i - 1]; }
                s["cha3_equit"] = equit3;
                s["event_lovenum"] = partner;
            });
            h.Player.Send("endcha3", null);
            var popups = new HashSet<UnityEngine.GameObject>();
            // Runs 1800 frames, collecting every distinct settlement popup seen under myui,
            // because each popup removes itself before the next appears.
            for (int i = 0; i < 30 * 60; i++)
            {
                UnityEngine.Engine.Step();
                popups.UnionWith(Player.Find("myui").transform.Cast<UnityEngine.Transform>().Where(t => t.name == "ui_settlep").Select(t => t.gameObject));
            }
            Assert.Equal((m0 + gain).ToString(), gamestart.sf["money"]);
            Assert.Equal(cards, popups.Count);
            Assert.Null(Player.Find("ui_settlep"));
            // end1 sends the ending's post; the server's money must then match the client's.
            h.Do("send end1");
            Assert.Equal((m0 + gain).ToString(), h.Server.Save["money"]);
            Assert.NotNull(Player.Find("ui_recokeep"));
            h.NoErrors();
        }

        // A full box before the love post offers the end shop or going on, and keeps nobody. In the keep dialog a pick costs
        // a ticket and needs room; the end shop sells tickets and the dialog recounts; unpicking gives the ticket back; cancel asks first.
        [Fact]
        public void KeepBoxLimits()
        {
            int k = 0;
            // The box size equals the kept count, so it is already full when the love event runs.
            using (var h = Start(s => { k = Kept(s); s["keepbox"] = k.ToString(); s["event"] = s["event_endlove"]; }))
            {
                h.Do("click screentouch");
                h.Do("click ui_endcha/ui_mainbt1");
                h.Do("click screentouch");
                Assert.Equal("收藏箱滿了，要先去商店看看嗎？", Text("ui_yesorno/bg/Text"));
                h.Do("click ui_yesorno/bg/Button1");
                Assert.NotNull(Player.Find("ui_shop/Image/scrollrect/content/p10"));
                h.Do("click ui_shop/backbt");
                // Visiting the shop posts nothing; only going on posts endlove, with d "1".
                Assert.Empty(h.Posted("endlove.php"));
                h.Do("click ui_yesorno/bg/Button0");
                Assert.Equal("1", D(h.Posted("endlove.php").Single()));
                h.Do("click screentouch");
                Assert.Null(Player.Find("ui_alert"));
                // Nobody is kept: event_getkeep stays empty and the kept count is unchanged.
                Assert.Equal(("", k), (h.Server.Save["event_getkeep"], Kept(h.Server.Save)));
                h.NoErrors();
            }
            // One free slot and no tickets; endstart "3" leads straight to the keep dialog.
            using (var h = Start(s => { s["endstart"] = "3"; s["keepbox"] = (k + 1).ToString(); s["item3_3"] = "0"; s["fish"] = "100"; s["event_reco"] = "1、3、"; }))
            {
                Assert.Null(Player.Find("ui_recokeep/ui_mainbt2"));
                h.Do("click ui_recokeep/ui_mainbt1");
                // With no ticket, a pick is not marked and enter stays disabled.
                Assert.Null(Player.Find("ui_recokeep/ui_mainbt1/Image"));
                Assert.False(Clickable("ui_recokeep/enterbt"));
                h.Do("click ui_recokeep/Image/Button");
                for (int i = 0; i < 2; i++)
                {
                    h.Do("click ui_shop/Image/scrollrect/content/ui_itembt3");
                    h.Do("click ui_yesorno/bg/Button1");
                }
                h.Do("click ui_shop/backbt");
                Assert.Equal("收藏券：2", Text("ui_recokeep/Image/Text"));
                h.Do("click ui_recokeep/ui_mainbt1");
                // The pick spent one of the two bought tickets and filled the box.
                Assert.Equal(("收藏券：1", $"收藏箱：{k + 1}/{k + 1}"), (Text("ui_recokeep/Image/Text"), Text("ui_recokeep/Image/Text1")));
                Assert.True(Clickable("ui_recokeep/enterbt"));
                h.Do("click ui_recokeep/ui_mainbt3");
                // The box is full, so this second pick is refused.
                Assert.Null(Player.Find("ui_recokeep/ui_mainbt3/Image"));
                h.Do("click ui_recokeep/ui_mainbt1");
                // Unpicking returned the ticket and freed the slot.
                Assert.Equal(("收藏券：2", $"收藏箱：{k}/{k + 1}"), (Text("ui_recokeep/Image/Text"), Text("ui_recokeep/Image/Text1")));
                Assert.False(Clickable("ui_recokeep/enterbt"));
                h.Do("click ui_recokeep/backbt");
                Assert.Equal("誰也不收藏就結束嗎？", Text("ui_yesorno/bg/Text"));
                h.Do("click ui_yesorno/bg/Button1");
                // Cancelling after the question posts d "0", keeps the two tickets, and leaves the
                // kept items as they were.
                Assert.Equal("0", D(h.Posted("recokeep.php").Single()));
                Assert.NotNull(Player.Find("ui_opg1"));
                Assert.Equal(("2", k), (h.Server.Save["item3_3"], Kept(h.Server.Save)));
                h.NoErrors();
            }
        }
    }
}
