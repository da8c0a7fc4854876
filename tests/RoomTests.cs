// J18 enter a room, J19 talk, J20 give money, J21 give a book, J22 teach a game, J25 leave, J29 touch a character; the rules they rest on.
using Example;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test enters a room through the main screen and checks the room's button labels, the
    /// line spoken and the data posted. Button lists are compared in order.
    /// </summary>
    public class RoomTests
    {
        // Plays from the title through the main screen into the room of character n (4 the poet), with the save changed by set.
        static Harness Room(int n = 1, Action<Dictionary<string, string>> set = null)
        {
            // After the main screen, clicks character n's card and listbt0, its enter-room entry.
            // ui_sys1 being present confirms the room was reached.
            var h = Harness.MainScreen(s => set?.Invoke(s.Save));
            h.Do("click ui_main/ui_mainbt" + n);
            h.Do("click ui_listbt0");
            Assert.NotNull(Player.Find("ui_sys1"));
            return h;
        }

        /// <summary>
        /// Reads the first talk line. It throws when the talk panel is absent, so it is only called
        /// while an event is speaking.
        /// </summary>
        static string Said() => Player.Find("ui_talk/image/Text0").GetComponent<Text>().text;
        /// <summary>
        /// Collects, in child order, the Text child's label of each direct child of panel.
        /// </summary>
        static string[] Buttons(string panel) => Player.Find(panel).transform.Cast<Transform>().Select(t => t.Find("Text").GetComponent<Text>().text).ToArray();
        /// <summary>
        /// The raw data form string of the last post to file, compared as text, since some posts
        /// carry a plain id and others JSON.
        /// </summary>
        static string Data(Harness h, string file) => h.Posted(file).Last().Form["data"];
        // The lines a script gives after label+1, label+2 and label+3 (a roll).
        static string[] Lines(string file, string label)
        {
            // Reads the script from the server's data directory. For label "*hairdn" it takes the
            // lines after "*hairdn1", "*hairdn2" and "*hairdn3", cut at the first '[', so a shown
            // line can be checked against every roll.
            var l = File.ReadAllLines(Path.Combine(GameServer.DataDir, "scripts", file));
            return new[] { 1, 2, 3 }.Select(r => l[Array.IndexOf(l, label + r) + 1].Split('[')[0]).ToArray();
        }

        [Fact]
        public void EnteringARoomRunsItsEventThenShowsTheButtonsTheSaveAllows()
        {
            using var h = Room();
            Assert.Equal("1", Data(h, "intoroom.php"));
            Assert.NotNull(Player.Find("bg"));
            Assert.NotNull(Player.Find("fg_c/bodybox"));
            Assert.NotNull(Player.Find("ui_top"));
            // The default save allows all five actions, and ui_sys1 holds only information and
            // leave.
            Assert.Equal(new[] { "交談", "給零用錢", "送書", "教下棋", "教作詩" }, Buttons("ui_sys"));
            Assert.Equal(new[] { "資訊", "離開" }, Buttons("ui_sys1"));
            h.NoErrors();
        }

        [Fact]
        public void DoneGiftsLearntGamesTimeAndMoneyDecideTheRoomButtons()
        {
            // Today's money and book already given remove those actions, and the chess action goes
            // too. At time 2 chess and poetry play are added.
            using (var h = Room(1, s => { s["time"] = "2"; s["cha1_daymoney"] = "1"; s["cha1_daybook"] = "1"; s["cha1_game1mag2"] = "1"; }))
            {
                Assert.Equal(new[] { "交談", "教作詩" }, Buttons("ui_sys"));
                Assert.Equal(new[] { "資訊", "下棋", "作詩", "離開" }, Buttons("ui_sys1"));
                h.NoErrors();
            }
            // Character 2 at time 3 with cha2_game2rank3e1 "2" gets only poetry play.
            using (var h = Room(2, s => { s["time"] = "3"; s["cha2_game2rank3e1"] = "2"; }))
            {
                Assert.Equal(new[] { "資訊", "作詩", "離開" }, Buttons("ui_sys1"));
                h.NoErrors();
            }
            // Time 2 again, but without the given or learnt flags and with money 40: only
            // information and leave remain.
            using (var h = Room(1, s => { s["time"] = "2"; s["money"] = "40"; }))
            {
                Assert.Equal(new[] { "資訊", "離開" }, Buttons("ui_sys1"));
                h.NoErrors();
            }
        }

        [Fact]
        public void ThePoetsRoomShowsHimWithTalkShopAndBack()
        {
            // The poet's room has a face box, offers talk, shop and leave, and leaves ui_sys1
            // empty.
            using var h = Room(4);
            Assert.Equal("4", Data(h, "intoroom.php"));
            Assert.NotNull(Player.Find("fg_c/facebox"));
            Assert.Equal(new[] { "交談", "商品", "離開" }, Buttons("ui_sys"));
            Assert.Empty(Buttons("ui_sys1"));
            h.NoErrors();
        }

        [Fact]
        public void TalkAndThePoetsTalkRunTheirEventsAndComeBackToTheRoom()
        {
            using (var h = Room())
            {
                // Talk posts gotalk.php with "1" and hides the actions while the event speaks. A
                // screen touch brings them back.
                h.Do("click ui_sys/Button0");
                Assert.Equal("1", Data(h, "gotalk.php"));
                Assert.Contains("想說給你聽", Said());
                Assert.Null(Player.Find("ui_sys"));
                h.Do("click screentouch");
                Assert.Equal("交談", Buttons("ui_sys")[0]);
                h.NoErrors();
            }
            using (var h = Room(4))
            {
                h.Do("click ui_sys/Button0");
                Assert.Single(h.Posted("gopoettalk.php"));
                Assert.Contains("適合寫詩", Said());
                h.Do("click screentouch");
                Assert.Equal("商品", Buttons("ui_sys")[1]);
                h.NoErrors();
            }
        }

        [Fact]
        public void GivingMoneyFirstExplainsThenOffersWhatMoneyAllowsAndCountsItDown()
        {
            using var h = Room();
            // The first press runs the explaining event and posts its flag name to upsf.php. The
            // second press lists only the amounts the money covers, so 500 allows one hundred and
            // five hundred but not one thousand.
            h.Do("click ui_sys/Button1");
            Assert.Contains("零用錢", Said());
            Assert.Equal("event_sendmoneye1", Data(h, "upsf.php"));
            h.Do("click screentouch");
            h.Do("click ui_sys/Button1");
            Assert.Equal(new[] { "一百元", "五百元", "返回" }, Buttons("ui_blankbt"));
            // listbt1 gives 500: the top bar goes from 500 to 0, the character's money becomes
            // 500, and the money action is gone for the day.
            h.Do("click ui_listbt1");
            Assert.Equal("{\"tempmoney\":500,\"tempnum\":1}", Data(h, "sendmoney.php"));
            Assert.Equal("0", Player.Find("ui_top/bg/Image/Text").GetComponent<Text>().text);
            Assert.Contains("存起來", Said());
            Assert.Equal("500", h.Server.Save["cha1_money"]);
            h.Do("click screentouch");
            Assert.Equal(new[] { "交談", "送書", "教下棋", "教作詩" }, Buttons("ui_sys"));
            h.NoErrors();
        }

        [Fact]
        public void UnderAHundredIsRefusedAndBackReturnsToTheRoom()
        {
            // event_sendmoneye1 "2" skips the explanation, and 99 is refused because it is under
            // 100.
            using (var h = Room(1, s => { s["event_sendmoneye1"] = "2"; s["money"] = "99"; }))
            {
                h.Do("click ui_sys/Button1");
                Assert.Contains("不到一百", Said());
                h.Do("click screentouch");
                Assert.Equal("給零用錢", Buttons("ui_sys")[1]);
                h.NoErrors();
            }
            using (var h = Room(1, s => { s["event_sendmoneye1"] = "2"; s["money"] = "1000"; }))
            {
                h.Do("click ui_sys/Button1");
                Assert.Equal(new[] { "一百元", "五百元", "一千元", "返回" }, Buttons("ui_blankbt"));
                // With 1000 all three amounts are listed, and listbt3 is back: it returns to the
                // room without posting.
                h.Do("click ui_listbt3");
                Assert.Equal("給零用錢", Buttons("ui_sys")[1]);
                Assert.Empty(h.Posted("sendmoney.php"));
                h.NoErrors();
            }
        }

        [Fact]
        public void GivingABookFirstExplainsThenListsOwnedBooksAndTheGiftRunsItsEvent()
        {
            // The first press explains. The second lists owned books only, item 1 and item 3.
            using var h = Room();
            h.Do("click ui_sys/Button2");
            Assert.Contains("送孩子一本書", Said());
            Assert.Equal("event_sendbooke1", Data(h, "upsf.php"));
            h.Do("click screentouch");
            h.Do("click ui_sys/Button2");
            Assert.Equal(new[] { "ui_itembt1", "ui_itembt3" }, Player.Find("ui_item/Image/scrollrect/content").transform.Cast<Transform>().Select(t => t.name).ToArray());
            // Giving book 3 posts tempbook 3, removes the list, sets item2_3 to 0 and removes the
            // book action.
            h.Do("click ui_itembt3");
            Assert.Equal("{\"tempbook\":3,\"tempnum\":1}", Data(h, "sendbook.php"));
            Assert.Contains("《星圖》", Said());
            Assert.Null(Player.Find("ui_item"));
            Assert.Equal("0", h.Server.Save["item2_3"]);
            h.Do("click screentouch");
            Assert.DoesNotContain("送書", Buttons("ui_sys"));
            h.NoErrors();
        }

        [Fact]
        public void WithoutABookEvenTheFirstTimeSaysSoAndTheListGoesBack()
        {
            // With no book, the refusal comes before the explanation event, so upsf.php is never
            // posted.
            using (var h = Room(1, s => { s["item2_1"] = "0"; s["item2_3"] = "0"; }))
            {
                h.Do("click ui_sys/Button2");
                Assert.Contains("一本書也沒有", Said());
                Assert.Empty(h.Posted("upsf.php"));
                h.NoErrors();
            }
            using (var h = Room(1, s => s["event_sendbooke1"] = "2"))
            {
                h.Do("click ui_sys/Button2");
                h.Do("click ui_item/backbt");
                Assert.Null(Player.Find("ui_item"));
                Assert.Equal("送書", Buttons("ui_sys")[2]);
                h.NoErrors();
            }
        }

        [Fact]
        public void TeachingAGameFirstExplainsThenSumsUpAndTheChoicePosts()
        {
            // After the explanation, a game not yet taught is summed up before the three ways are
            // offered.
            using var h = Room();
            h.Do("click ui_sys/Button3");
            Assert.Contains("三種方法教", Said());
            Assert.Equal("event_pregame1e1", Data(h, "upsf.php"));
            h.Do("click screentouch");
            h.Do("click ui_sys/Button3");
            Assert.Equal("還沒有教過下棋，要用哪一種方法教呢？", Said());
            h.Do("click screentouch");
            Assert.Equal(new[] { "穩健的下法", "大膽的下法", "奇特的下法" }, Buttons("ui_blankbt"));
            // listbt1 posts tempn "2": the choice's index plus one, as a string, while tempnum is
            // a number. The next summary names the way chosen.
            h.Do("click ui_listbt1");
            Assert.Equal("{\"tempnum\":1,\"tempn\":\"2\"}", Data(h, "gopregame1.php"));
            Assert.Contains("我記住了", Said());
            h.Do("click screentouch");
            h.Do("click ui_sys/Button3");
            Assert.Equal("現在教的是大膽的下法", Said());
            h.NoErrors();
        }

        [Fact]
        public void TeachingGameTwoSumsUpTheWayTaughtAndTheBackdropGoesBack()
        {
            // Character 3 already taught way 3 for game 2 gets a summary, and a click on the blank
            // list returns to the room. Choosing listbt0 posts tempn "1" and sets cha3_game2mag1
            // to 1.
            using var h = Room(3, s => { s["event_pregame2e1"] = "2"; s["cha3_game2mag1"] = "3"; });
            h.Do("click ui_sys/Button4");
            Assert.Equal("現在教的是歌謠", Said());
            h.Do("click screentouch");
            h.Do("click ui_blankbt");
            Assert.Equal("教作詩", Buttons("ui_sys")[4]);
            h.Do("click ui_sys/Button4");
            h.Do("click screentouch");
            h.Do("click ui_listbt0");
            Assert.Equal("{\"tempnum\":3,\"tempn\":\"1\"}", Data(h, "gopregame2.php"));
            Assert.Equal("1", h.Server.Save["cha3_game2mag1"]);
            h.NoErrors();
        }

        [Fact]
        public void LeavingRunsTheLeaveScriptBackToTheMainScreen()
        {
            // Leaving must end on the main screen with the character and the room's buttons
            // removed.
            using var h = Room();
            h.Do("click ui_sys1/Button1");
            Assert.NotNull(Player.Find("ui_main"));
            Assert.Null(Player.Find("fg_c"));
            Assert.Null(Player.Find("ui_sys1"));
            h.NoErrors();
        }

        [Fact]
        public void TouchingAPartJumpsToItsLabelByTimeMoodAndRoll()
        {
            // A tap on the hair shows one of the three *hairdn lines and hides the actions. A body
            // tap while that line shows still leaves a *hairdn line. After the touch, labox gives
            // a *handdn line.
            using (var h = Room())
            {
                h.Do("tap fhairbox");
                Assert.Contains(Said(), Lines("momo.ks", "*hairdn"));
                Assert.Null(Player.Find("ui_sys"));
                h.Do("tap bodybox");
                Assert.Contains(Said(), Lines("momo.ks", "*hairdn"));
                h.Do("click screentouch");
                h.Do("tap labox");
                Assert.Contains(Said(), Lines("momo.ks", "*handdn"));
                h.NoErrors();
            }
            // Time 3 with cha2_feel 40 makes the face tap use the *facenl label.
            using (var h = Room(2, s => { s["time"] = "3"; s["cha2_feel"] = "40"; }))
            {
                h.Do("tap facebox");
                Assert.Contains(Said(), Lines("momo.ks", "*facenl"));
                h.NoErrors();
            }
        }

        [Fact]
        public void ThePoetsNightBodySequenceStepsAndHisRefusals()
        {
            // At time 3 the poet's body taps step through *bodyn1 to *bodyn3 in order, not by
            // roll. The top bar is gone on the third, and a later rabox tap gives a *handn line.
            using (var h = Room(4, s => s["time"] = "3"))
            {
                var lines = Lines("poetmomo.ks", "*bodyn");
                for (int i = 0; i < 3; i++)
                {
                    h.Do("tap bodybox");
                    Assert.Equal(lines[i], Said());
                    Assert.Equal(i < 2, Player.Find("ui_top") != null);
                    h.Do("click screentouch");
                }
                h.Do("tap rabox");
                Assert.Contains(Said(), Lines("poetmomo.ks", "*handn"));
                h.NoErrors();
            }
            // event_poet1 "2" turns any tap into a fixed refusal line, and poetend1 "2" sends taps
            // to *refusemomo.
            using (var h = Room(4, s => s["event_poet1"] = "2"))
            {
                h.Do("tap bhairbox");
                Assert.Equal("「今晚有客人，改天吧。」", Said());
                h.NoErrors();
            }
            using (var h = Room(4, s => s["poetend1"] = "2"))
            {
                h.Do("tap facebox");
                Assert.Contains(Said(), Lines("poetmomo.ks", "*refusemomo"));
                h.NoErrors();
            }
        }
    }
}
