// J23 mini-game 1, J24 mini-game 2; the grading and the experience count they rest on.
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    public class GameTests
    {
        // Plays from the title into character 1's room at time 2 (the games' time), the save changed by set first.
        static Harness Room(Action<Dictionary<string, string>> set = null)
        {
            var h = Harness.MainScreen(s => { s.Save["time"] = "2"; set?.Invoke(s.Save); });
            h.Do("click ui_mainbt1");
            h.Do("click ui_listbt0");
            return h;
        }

        static string Af(Harness h, string key) => h.Server.Af["CHZ"][key];
        static string Label(Harness h, int bt) => "\"" + Af(h, "ui_sysbt" + bt) + "\"";
        /// <summary>
        /// Joins the four grade texts Text0 to Text3 into one string.
        /// </summary>
        static string Grade(Harness h) => string.Concat(Enumerable.Range(0, 4).Select(i => Text("ui_gameend/Text" + i)));

        // Runs frames until the condition holds (at most 30 s of game time).
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 1800 && !done(); i++) Engine.Step();
            // Asserts after the loop, so a condition never reached fails the test instead of
            // running on.
            Assert.True(done());
        }

        // Taps the board when the strip's row counter reaches row (1-based, the 3 blank rows first).
        static void TapAt(Harness h, int row)
        {
            // The counter reads "row/22".
            Until(() => Text("ui_game1/bg/num") == row + "/22");
            Assert.True(h.Player.Click("ui_game1/Button0"));
        }

        const System.Reflection.BindingFlags Own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        /// <summary>
        /// Looked up once as a private instance field; Gametouch reads it from the running
        /// gamestart.
        /// </summary>
        static readonly System.Reflection.FieldInfo Touches = typeof(gamestart).GetField("gametouch", Own);
        static int Gametouch(Harness h) => (int)Touches.GetValue(h.Player.Game);

        [Fact]
        public void Game1ChargesTheRankTeachesOnceScoresRedRowsAndCountsExperienceUp()
        {
            using var h = Room();
            h.Do("click ui_sys1/Button1");
            var tree = h.Tree();
            foreach (var t in new[] { "名人", "850", "初段", "150", "新手", "\"50\"" }) Assert.Contains(t, tree);
            h.Do("click ui_itembt8");
            // The dearest rank is refused with the no-money alert and no gogame1 post.
            Assert.Contains(Af(h, "nomoney"), h.Tree());
            Assert.Empty(h.Posted("gogame1.php"));
            h.Do("click ui_alert/button");
            h.Do("click ui_itembt0");
            // Rank 0 is posted for character 1, and its cost comes off the client's money, leaving
            // 450.
            Assert.Equal("{\"temprank\":0,\"tempnum\":1}", h.Posted("gogame1.php").Single().Form["data"]);
            Assert.Equal("450", gamestart.sf["money"]);
            h.Do("click screentouch");
            for (int i = 0; i < 6; i++) h.Do("click screentouch");
            Assert.Contains("\"" + Af(h, "item1") + "\"", h.Tree());
            h.Do("click screentouch");
            // Finishing the first tutorial stores firstgame1 through upsf.
            Assert.Contains(h.Posted("upsf.php"), r => r.Form["data"] == "firstgame1");
            h.Do("click ui_yesorno/bg/Button1");
            // Red rows are 5, 9, 13, 17: a hit is +2, the row beside one nothing, one further off -1.
            TapAt(h, 5);
            Assert.True(Player.Find("ui_game1/bg/game1p/Sparks").GetComponent<ParticleSystem>().isPlaying);
            TapAt(h, 6);
            Assert.Equal(2, Gametouch(h));
            TapAt(h, 7);
            Assert.Equal(1, Gametouch(h));
            // Three more hits take the count from 1 to 7, the seven the experience note below
            // works from.
            foreach (var row in new[] { 9, 13, 17 }) TapAt(h, row);
            Until(() => Player.Find("ui_blankbt") != null);
            Assert.Equal(Af(h, "ui_game1_over2"), Grade(h));
            Assert.Equal(Af(h, "tag1"), Text("ui_game1end/Image/Text"));
            // 7 touches, grade 2: 7 x 1.5, doubled by the item = 20 over 8 of the 16 level 10 needs: level 11 with 12 of 20.
            h.Player.Click("ui_blankbt");
            Engine.Step();
            Engine.Step();
            Assert.Equal("11", Text("ui_game1end/Image/Text1"));
            // 12 of 20 gives a fill of 0.6, compared to three decimals.
            Assert.Equal(0.6f, Player.Find("ui_game1end/Image/Image/Image").GetComponent<Image>().fillAmount, 3);
            h.Do("click ui_blankbt");
            var sent = h.Posted("addtime.php").Single().Form["data"];
            Assert.Contains("\"temptouch\":\"7\"", sent);
            Assert.Contains("\"tempuseitem\":\"1\"", sent);
            Assert.Null(Player.Find("ui_game1"));
            h.NoErrors();
        }

        [Fact]
        public void Game2WordsScorePenaltiesTakeTimeAndUntappedWordsFadeByThemselves()
        {
            using var h = Room();
            h.Do("click ui_sys1/Button2");
            Assert.Contains(Af(h, "game2rank9"), h.Tree());
            h.Do("click ui_itembt0");
            Assert.Single(h.Posted("gogame2.php"));
            for (int i = 0; i < 7; i++) h.Do("click screentouch");
            Assert.Null(Player.Find("ui_yesorno"));
            var bts = Player.Find("ui_game2/bts").transform;
            // Each word is posed as it appears (its animation calls cp): a scoring word 1 to 4, a penalty word 1.
            Engine.Step();
            // One frame after the start, each word already has its pose: a scoring word (bt0_) 1
            // to 4, a penalty word (bt1_) exactly 1.
            foreach (Transform w in bts)
                Assert.InRange(w.Find("pose").GetComponent<Animator>().GetInteger("posenum"), 1, w.name.StartsWith("bt0_") ? 4 : 1);
            var words = bts.Cast<Transform>().Select(t => t.name).ToList();
            var oldest = words[0];
            // The oldest word is skipped because it is left untapped, to check that it fades by
            // itself.
            var word = words.First(n => n.StartsWith("bt0_") && n != oldest);
            var penalty = words.Last(n => n.StartsWith("bt1_"));
            Assert.True(h.Player.Click("ui_game2/bts/" + word + "/bt"));
            Engine.Step();
            Assert.True(Player.Find("ui_game2/bts/" + word + "/bt/p2") != null);
            Assert.Equal(2, Gametouch(h));
            Until(() => Player.Find("ui_game2/bts/" + oldest) == null);
            Assert.NotNull(Player.Find("ui_game2/bts/" + penalty));
            int left = int.Parse(Text("ui_game2/num").Split('/')[0]);
            Assert.True(h.Player.Click("ui_game2/bts/" + penalty + "/bt"));
            // A penalty word takes 3 off the remaining count.
            Assert.Equal(left - 3, int.Parse(Text("ui_game2/num").Split('/')[0]));
            Until(() => Player.Find("ui_blankbt") != null);
            Assert.Equal(Af(h, "ui_game2_over0"), Grade(h));
            Assert.Equal(Af(h, "tag2"), Text("ui_game1end/Image/Text"));
            h.Do("click ui_blankbt");
            h.Do("click ui_blankbt");
            Assert.Contains("\"temptouch\":\"4\"", h.Posted("addtime.php").Single().Form["data"]);
            h.NoErrors();
        }

        [Fact]
        public void GamesAreOfferedAtTheirTimesAndTheTutorialAndItemQuestionOnlyWhenDue()
        {
            using (var h = Room(s => s["time"] = "1"))
            {
                // At time 1 neither game's button is offered.
                Assert.DoesNotContain(Label(h, 7), h.Tree());
                Assert.DoesNotContain(Label(h, 8), h.Tree());
                h.NoErrors();
            }
            // At time 3 only the label-8 game is offered. With cha1_game2rank3e1 set, the rank
            // list starts at game2rank0 and omits game2rank9.
            using (var h = Room(s => { s["time"] = "3"; s["cha1_game2rank3e1"] = "2"; }))
            {
                Assert.DoesNotContain(Label(h, 7), h.Tree());
                Assert.Contains(Label(h, 8), h.Tree());
                h.Do("click ui_sys1/Button1");
                Assert.Contains(Af(h, "game2rank0"), h.Tree());
                Assert.DoesNotContain(Af(h, "game2rank9"), h.Tree());
                h.NoErrors();
            }
            // With firstgame1 "2" and no item, there is no tutorial and no item question, and
            // firstgame1 is not posted again.
            using (var h = Room(s => { s["firstgame1"] = "2"; s["item3_1"] = "0"; }))
            {
                h.Do("click ui_sys1/Button1");
                h.Do("click ui_itembt0");
                h.Do("click screentouch");
                Assert.NotNull(Player.Find("ui_game1"));
                Assert.Null(Player.Find("ui_yesorno"));
                Assert.DoesNotContain(h.Posted("upsf.php"), r => r.Form["data"] == "firstgame1");
                // Skip during the strip's way in: straight to the grade, nothing scored.
                h.Do("click ui_game1/Button");
                Assert.Equal(Af(h, "ui_game1_over0"), Grade(h));
                // Nothing was scored, so the level stays 10.
                Assert.Equal("10", Text("ui_game1end/Image/Text1"));
                h.NoErrors();
            }
        }

        [Fact]
        public void GradesGoByThirdsAndExperienceLevelsUpPastTheNeedUpTo999()
        {
            using (var h = new Harness().Boot())
            {
                var regamec = typeof(gamestart).GetMethod("regamec", Own);
                int Grade(int num) => (int)regamec.Invoke(h.Player.Game, new object[] { num, 30 });
                // regamec(num, 30) grades by thirds of 30: below 10 gives 0, 10 to 19 gives 1, 20
                // to 29 gives 2, and 30 or more gives 3. -4 still gives 0 and 45 gives 3.
                Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3 }, new[] { -4, 9, 10, 19, 20, 29, 30, 45 }.Select(Grade));
                h.NoErrors();
            }
            // Level, experience, touches (of game 1 rank 0: 8 is grade 3), game1exp0 -> the level and bar shown.
            foreach (var (level, exp, touch, per, shown, bar) in new[] {
                ("10", "0", 8, "1", "10", 1f),          // 16 = the 16 level 10 needs: stays
                ("998", "0", 8, "10000000", "999", 1f),  // far past: stops at 999
                ("999", "5", 8, "1", "999", 0f) })       // at 999 nothing more
            {
                using var h = new Harness();
                h.Server.Save["endstart"] = "2";
                h.Server.Save["cha1_fame"] = level;
                h.Server.Save["cha1_game1exp"] = exp;
                // The save and texts are set before Boot, so the client reads these values from
                // the start.
                h.Server.Af["CHZ"]["game1exp0"] = per;
                h.Boot();
                h.Do("click ui_opg1/opbt0/Button");
                gamestart.tf["tempnum"] = "1";
                gamestart.tf["temprank"] = "0";
                // Sets the touch count directly, so gameover1 grades it without a game being
                // played.
                Touches.SetValue(h.Player.Game, touch);
                // The top grade's animation calls playse.
                h.Player.Send("gameover1", "1");
                h.Player.Wait(1);
                // The top grade plays opse on se1.
                Assert.Equal("opse", GameObject.Find("se1").GetComponent<AudioSource>().clip.name);
                h.Player.Settle();
                Assert.Equal(shown, Text("ui_game1end/Image/Text1"));
                Assert.Equal(bar, Player.Find("ui_game1end/Image/Image/Image").GetComponent<Image>().fillAmount, 3);
                h.NoErrors();
            }
        }
    }
}
