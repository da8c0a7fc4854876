// J26 day flow, J27 choose an activity, J30 trophies; the order of checkdayend, subtime/adtime wrapping, the summary's colours.
using Example;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DayTests
    {
        static Harness BootToMainScreen(Action<Dictionary<string, string>> set = null, Action<Dictionary<string, string>> texts = null)
        {
            // Both hooks work on the server object passed to MainScreen: set on its save, texts on
            // its CHZ table. Either may be null.
            return Harness.MainScreen(s => { set?.Invoke(s.Save); texts?.Invoke(s.Af["CHZ"]); });
        }

        static Text Text(string path) => Player.Find(path).GetComponent<Text>();
        /// <summary>
        /// Indexes the recorded requests to file, so it throws if fewer than i + 1 were posted.
        /// </summary>
        static string Data(Harness h, string file, int i = 0) => h.Posted(file)[i].Form["data"];
        // Rests on the main screen (side Button1) and taps through the rest text: showrest3 posts the slot.
        static void Rest(Harness h)
        {
            h.Do("click ui_sys/Button1");
            h.Do("click screentouch");
        }

        /// <summary>
        /// For example, Ev("d0") gives "[showtalk]d0[p][distalk][endevent func=checkdayend]": the
        /// name is shown, then control goes back to checkdayend.
        /// </summary>
        static string Ev(string name) => "[showtalk]" + name + "[p][distalk][endevent func=checkdayend]";

        // Taps through the events and the summary, noting what showed and the clock the client had then.
        static string Run(Harness h)
        {
            var seen = new List<string>();
            // Stops once neither the talk box nor the summary is up, or after 12 taps, so a screen
            // that never closes cannot loop forever.
            for (int i = 0; i < 12 && (Player.Find("ui_talk") != null || Player.Find("ui_smr") != null); i++)
            {
                // An entry is the talk text, or "smr" for the summary, then "@" and the client's
                // time, e.g. "d0@1".
                seen.Add((Player.Find("ui_smr") != null ? "smr" : Text("ui_talk/image/Text0").text) + "@" + gamestart.sf["time"]);
                h.Do("click screentouch");
            }
            return string.Join(",", seen);
        }

        [Fact]
        public void RestPostsTheSlotAndTheSummaryShowsEachChangeThenTheMainScreen()
        {
            using var h = BootToMainScreen();
            Rest(h);
            var sent = JsonConvert.DeserializeObject<Dictionary<string, string>>(Data(h, "addtime.php"));
            Assert.Equal("0", sent["tempnum"]);
            Assert.Equal("林子衡在書院讀書", Text("ui_smr/Image0/Text0").text);
            Assert.Equal("知識 15 => 17", Text("ui_smr/Image0/Text1").text);
            Assert.Equal("疲勞 0 => 1", Text("ui_smr/Image2/Text2").text);
            Assert.Equal("", Text("ui_smr/Image1/Text3").text);
            // The summary step is stored on the server through upsf as the key day_showsmr.
            Assert.Equal("day_showsmr", Data(h, "upsf.php"));
            h.Do("click screentouch");
            Assert.Null(Player.Find("ui_smr"));
            Assert.NotNull(Player.Find("ui_main"));
            // The client's clock has moved to 2, and the server's save holds the 17 the summary
            // showed.
            Assert.Equal("2", gamestart.sf["time"]);
            Assert.Equal("17", h.Server.Save["cha3_knowledge"]);
            h.NoErrors();
        }

        [Fact]
        public void ActivityChosenInTheSendingEventPostsTheCharacterAndNumber()
        {
            using var h = BootToMainScreen();
            h.Do("click ui_main/ui_mainbt2");
            h.Do("click ui_blankbt/ui_listbt0");
            // A game played in the room ends as disgameover0 does: the screen is cleared and the slot posted.
            h.Do("send disgameover0");
            Assert.Equal("蘇景行問：「接下來我該去做什麼？」", Text("ui_talk/image/Text0").text);
            h.Do("click screentouch");
            h.Do("click ui_select/Button0");
            Assert.Equal("{\"tempnum\":2,\"act\":\"1\"}", Data(h, "changeact.php"));
            // The send event's line shows at time 1, then the summary at time 2.
            Assert.Equal("蘇景行收拾好東西出門了。@1,smr@2", Run(h));
            Assert.Equal("打工", Text("ui_mainbt2/Image/Text1").text);
            Assert.Equal("", h.Server.Save["event_send"]);
            h.NoErrors();
        }

        [Fact]
        public void AfterTheDayARoomStillEnteredGoesOnAtItsLabelThePoetsByPoetend1()
        {
            static string Room(string name) => "[showtalk]" + name + "[p][distalk][s]";
            // Each case gives the room number left in tempnum, the poetend1 value and the room
            // label expected after the summary; room 4 only reaches intoroom_poet1 when poetend1
            // is "2".
            foreach (var (n, poetend1, label) in new[] { ("1", "", "in-room"), ("4", "", "poet-room"), ("4", "2", "poet-end") })
            {
                using var h = BootToMainScreen(s =>
                {
                    s["poetend1"] = poetend1; s["cha1_sendday"] = "3/1"; s["inroom"] = "1";
                    // The room events end in [s] rather than checkdayend, so Run's trace stops at
                    // the room's line.
                    s["event"] = "*day\n[endevent func=showmain]\n*intoroom\n" + Room("in-room") + "\n*intoroom_poet\n" + Room("poet-room") + "\n*intoroom_poet1\n" + Room("poet-end");
                });
                // Inside room n, as intoroom leaves the save and tempnum.
                gamestart.tf["tempnum"] = n;
                Rest(h);
                Assert.Equal("smr@2," + label + "@2", Run(h));
                h.NoErrors();
            }
        }

        [Fact]
        public void UnownedTrophyPostsAndItsBannerSlidesInStaysAndSlidesOutAnOwnedOnePostsNothing()
        {
            // The save marks tro1 as "2" and tro7 as empty, and the CHZ text for tro7 is emptied;
            // booting alone must post no gettro.
            using var h = BootToMainScreen(s => { s["tro1"] = "2"; s["tro7"] = ""; }, af => af["tro7"] = "");
            Assert.Empty(h.Posted("gettro.php"));
            h.Player.Send("gettro", "2");
            h.Player.Wait(1);
            var tro = Player.Find("ui_tro");
            Assert.Equal("獲得成就：初來乍到", tro.transform.Find("Text").GetComponent<Text>().text);
            // One second after gettro the banner has slid in to y -85. It is still there 2.5 s
            // later and gone one second after that.
            Assert.Equal(-85f, tro.GetComponent<RectTransform>().anchoredPosition.y);
            h.Player.Wait(2.5f);
            Assert.NotNull(Player.Find("ui_tro"));
            h.Player.Wait(1);
            Assert.Null(Player.Find("ui_tro"));
            h.Do("send gettro 2");
            h.Do("send gettro 7");
            // Only two posts: the first gettro 2 and gettro 7. The repeated gettro 2 adds none,
            // and tro7 is then stored as "1".
            Assert.Equal(new[] { "{\"b\":2,\"la\":\"CHZ/\"}", "{\"b\":7,\"la\":\"CHZ/\"}" }, h.Posted("gettro.php").Select(r => r.Form["data"]));
            Assert.Null(Player.Find("ui_tro"));
            Assert.Equal("1", h.Server.Save["tro7"]);
            h.NoErrors();
        }

        [Fact]
        public void CheckDayEndRunsTheWaitingEventsInItsOrderSteppingTimeBackOnce()
        {
            using (var h = BootToMainScreen(s =>
            {
                s["cha3_dayevent2"] = Ev("d2"); s["dayevent"] = Ev("day"); s["dayeventp"] = Ev("dp");
                s["cha2_dayevent0"] = Ev("d0"); s["cha1_dayevent1"] = Ev("d1");
                s["event_send"] = "[showtalk]send[endevent func=changeact7 pass=true][p][distalk][endevent func=checkdayend]";
            }))
            {
                Rest(h);
                // Fixes checkdayend's order: cha2_dayevent0, cha1_dayevent1, the send event and
                // dayeventp run at time 1 before the summary; dayevent and cha3_dayevent2 run at
                // time 2 after it. desf deletes each of these keys in the same order; the send
                // event is not among them.
                Assert.Equal("d0@1,d1@1,send@1,dp@1,smr@2,day@2,d2@2", Run(h));
                Assert.Equal(new[] { "cha2_dayevent0", "cha1_dayevent1", "dayeventp", "dayevent", "cha3_dayevent2" }, h.Posted("desf.php").Select(r => r.Form["data"]));
                // changeact7 in the send event posts act 7 for tempnum 1.
                Assert.Equal("{\"tempnum\":1,\"act\":\"7\"}", Data(h, "changeact.php"));
                Assert.NotNull(Player.Find("ui_main"));
                h.NoErrors();
            }
            // With event_end set, only it follows the summary: the waiting dayevent and
            // cha1_dayevent2 neither show nor get deleted.
            using (var h = BootToMainScreen(s => { s["event_end"] = "[showtalk]end[p][distalk][s]"; s["dayevent"] = Ev("day"); s["cha1_dayevent2"] = Ev("d2"); }))
            {
                Rest(h);
                Assert.Equal("smr@2,end@2", Run(h));
                Assert.Empty(h.Posted("desf.php"));
                h.NoErrors();
            }
        }

        [Fact]
        public void AGameInARoomGoesBackIntoThatRoomAfterAnotherCharactersEvent()
        {
            using var h = BootToMainScreen(s => { s["time"] = "2"; s["cha3_tired"] = "9"; });
            h.Do("click ui_mainbt1");
            h.Do("click ui_listbt0");
            // A game played in the room ends as disgameover0 does; the slot tires character 3 out.
            h.Do("send disgameover0");
            // Another character's line shows at time 2, then the summary at 3; the room's button
            // is then clicked to check the room is open again.
            Assert.Equal("白雲累壞了，接下來得好好休息。@2,smr@3", Run(h));
            h.Do("click ui_sys1/Button0");
            Assert.Equal("林子衡", Text("ui_fginfo/Text1/Text").text);
            h.NoErrors();
        }

        [Fact]
        public void SteppingBackFromMorningWrapsToNightAndForwardWrapsToMorning()
        {
            using var h = BootToMainScreen(s => { s["time"] = "3"; s["cha1_dayevent0"] = Ev("d0"); });
            Rest(h);
            // Resting at time 3 stores 1 on the server at once. The waiting event still shows with
            // the client at 3, and the summary at 1 under the next day's label.
            Assert.Equal("1", h.Server.Save["time"]);
            Assert.Equal("d0@3,smr@1", Run(h));
            Assert.Equal("二日", Text("ui_top/bg/Text3").text);
            h.NoErrors();
        }

        [Fact]
        public void SummaryShowsTirednessUpAndOtherStatsDownInRed()
        {
            using var h = BootToMainScreen(s => { s["cha1_act"] = "4"; s["cha1_money"] = "50"; s["cha1_tired"] = "5"; s["cha2_act"] = "1"; });
            Rest(h);
            // A rise in tiredness or a fall in any other stat is red, and the opposite is yellow.
            // For example, 零用錢 50 => 30 is red while 疲勞 5 => 3 is yellow.
            Color32 red = new(255, 189, 189, 255), yellow = new(251, 255, 184, 255);
            var cases = new[] { ("Image0/Text1", "交際 12 => 15", yellow), ("Image0/Text2", "零用錢 50 => 30", red), ("Image0/Text3", "疲勞 5 => 3", yellow),
                ("Image1/Text1", "零用錢 0 => 30", yellow), ("Image1/Text3", "疲勞 0 => 3", red) };
            foreach (var (path, text, colour) in cases)
            {
                Assert.Equal(text, Text("ui_smr/" + path).text);
                // Cast to Color32 so the check compares bytes, not floats that could differ by
                // rounding.
                Assert.Equal(colour, (Color32)Text("ui_smr/" + path).color);
            }
            h.NoErrors();
        }
    }
}
