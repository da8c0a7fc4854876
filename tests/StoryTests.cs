// J7 start the game, J8 story scripts, J9 name the heroine, J10 create or keep characters.
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Most tests boot with a save whose event field holds a small script. They drive it by clicks,
    /// typing and waits, reading the tree after each step.
    /// </summary>
    public class StoryTests
    {
        /// <summary>
        /// Row prefix in the keep chooser, to which a slot number is appended.
        /// </summary>
        const string Keep = "ui_keep/Image/scrollrect/content/ui_keepbt";

        // Boots to the title with the save's fields set, then starts the game as the player does.
        static Harness Start(params (string key, string value)[] save)
        {
            var h = new Harness();
            // Save fields are written before Boot so the fetched save already holds them. Settle
            // after Boot and after the start click lets the screens finish before the test reads
            // them.
            foreach (var (k, v) in save) h.Server.Save[k] = v;
            h.Boot();
            h.Player.Settle();
            h.Do("click ui_opg1/opbt0/Button");
            h.Player.Settle();
            return h;
        }

        /// <summary>
        /// Runs the commands in order and returns the tree after the last one.
        /// </summary>
        static string Do(Harness h, params string[] commands)
        {
            foreach (var c in commands) h.Do(c);
            return h.Tree();
        }

        [Fact]
        public void StartRefetchesAnEmptySaveComposesTheCharactersAndGoesOnAtTheDay()
        {
            using var h = new Harness();
            h.Server.Save["endstart"] = "2";
            h.Boot();
            h.Player.Settle();
            // The first save reply has an empty fish field, after which start fetches the save
            // again. getsf.php is posted twice before the day screen with its three characters
            // appears.
            h.Server.FailNext("{\"fish\":\"\"}");
            h.Do("click ui_opg1/opbt0/Button");
            h.Player.Settle();
            var tree = h.Tree();
            Assert.Equal(2, h.Posted("getsf.php").Length);
            Assert.DoesNotContain("ui_opg1", tree);
            foreach (var name in new[] { "林子衡", "蘇景行", "白雲" }) Assert.Contains(name, tree);
            // The card shows the body the cameras captured off screen (1024 square), and the off-screen clones are gone.
            Assert.Equal(1024, Example.Player.Find("ui_mainbt3/mask/Image").GetComponent<UnityEngine.UI.Image>().sprite.rect.width);
            Assert.Null(UnityEngine.GameObject.Find("bodyimg"));
            h.NoErrors();
        }

        [Fact]
        public void MainScriptRunsItsStoryWithEveryKindOfCommand()
        {
            using var h = Start();
            var tree = h.Tree();
            Assert.Contains("Text0 \"春天到了，書院門前的桃花開得正好，風一吹，花瓣就落滿了石階。\\n山路上來了一位年輕的先生，提著小小的行李，在門口站了很久，想起家\"", tree);
            Assert.Contains("旁白", tree);
            // skip stays hidden until the heroine is named, and the next touch shows the rest of
            // the first page's text.
            Assert.DoesNotContain("skip", tree);
            Assert.Contains("Text0 \"裡人臨行前說過的話", Do(h, "click screentouch"));
            Assert.Contains("書僮", Do(h, "click screentouch"));
            Do(h, "click screentouch", "type ui_nameedit/bg/InputField 柳如眉", "click ui_nameedit/bg/Button");
            tree = h.Tree();
            // The typed name is put into the next line, and the face is shown until the next
            // touch.
            Assert.Contains("我叫柳如眉，從今天起在這裡教書。", tree);
            Assert.Contains("ui_face", tree);
            Assert.Contains("skip [button]", tree);
            tree = Do(h, "click screentouch");
            Assert.Contains("柳如眉，一路辛苦了。", tree);
            Assert.Contains("fg_c", tree);
            Assert.DoesNotContain("ui_face", tree);
            tree = Do(h, "click screentouch");
            Assert.Contains("先生好！", tree);
            Assert.Contains("fg_l", tree);
            Assert.Contains("fg_r", tree);
            tree = Do(h, "click screentouch", "wait 5");
            Assert.Contains("林公子見過先生，幸會。\\n我叫林子衡，是個杭州書生。蘇景行也是從杭州來的。", tree);
            // The figures fg_c, then fg_l and fg_r, are gone after the wait.
            Assert.DoesNotContain("fg_", tree);
            Assert.Contains("林子衡好像很開心。", Do(h, "click screentouch"));
            // Closing the alert and waiting brings the free-talk button. Choosing Button0 from its
            // selection leads to the night scene, whose background bg2_1 is kept in gamestart.tf.
            Assert.Contains("ui_ftalk [button]", Do(h, "click ui_alert/button", "wait 3"));
            Assert.Contains("留下來教書", Do(h, "click ui_ftalk"));
            tree = Do(h, "click ui_select/Button0", "wait 3");
            Assert.Contains("天黑了，林同學還在讀書呢。", tree);
            Assert.Contains("fg_jj", tree);
            Assert.Equal("bg2_1", gamestart.tf["bg"]);
            Assert.Contains("要去看看他嗎？", Do(h, "click screentouch"));
            Assert.Contains("從此以後，子衡叫妳柳如眉。", Do(h, "click ui_yesorno/bg/Button1"));
            Assert.Contains("要讓收藏的孩子來書院嗎？", Do(h, "click screentouch"));
            // [5..^13] drops five leading and thirteen trailing characters from each data field,
            // leaving the ids 2 and 39 in posting order.
            Assert.Equal(new[] { "2", "39" }, h.Posted("gettro.php").Select(r => r.Form["data"][5..^13]));
            h.NoErrors();
        }

        [Fact]
        public void CharacterFigureNicknamesTipsAndTheWayBackToTheTitle()
        {
            // A macro is skipped up to its [endmacro]; an unknown short command ([cm]) is passed over.
            const string script = "*day\n[macro name=page]\n[p]\n[endmacro]\n[bg storage=bg1]\n[cm]\n[showfg storage=cha pos=c n=1]\n[showtalk]\n[showname name=cha n=2]\n[cnickname]拜見[hnickname]，也問候[cnickname1]。\n[p]\n嗯[p]\n"
                + "[tips num=1]\n[tips num=9]\n[movefg pos=c tar=l]\n[disfg pos=l]\n[select text1=a target1=*a text2=b target2=*b]\n*b\n[distalk]\n[disbg time=0.3]\n[showstart]\n[s]\n*a\n";
            // cha1_chara, cha1friende1 and heroine_name feed the nickname commands and character
            // 1's figure.
            using var h = Start(("endstart", "2"), ("event", script), ("cha1_chara", "12"), ("cha1friende1", "2"), ("heroine_name", "阿蘭"));
            var tree = h.Tree();
            Assert.Contains("阿衡拜見阿蘭，也問候林同學。", tree);
            Assert.Contains("林子衡", tree);
            Assert.NotNull(Example.Player.Find("fg_c/spine0/spine1/spine2/neck/face/hair"));
            // The figure is built with a hair node under its face, and its Animator posenum is 2.
            Assert.Equal(2, UnityEngine.GameObject.Find("fg_c").GetComponent<UnityEngine.Animator>().GetInteger("posenum"));
            Assert.Contains("\"嗯\"", Do(h, "click screentouch"));
            Assert.Contains("林子衡好像有點累了。", Do(h, "click screentouch"));
            // Once the tip alert is closed no figure remains, since movefg and disfg have run.
            tree = Do(h, "click ui_alert/button");
            Assert.DoesNotContain("ui_alert", tree);
            Assert.DoesNotContain("fg_", tree);
            // Button1 is text2, whose target *b hides the talk and background and runs showstart,
            // so the title returns.
            tree = Do(h, "click ui_select/Button1", "wait 5");
            Assert.Contains("ui_opg1", tree);
            Assert.DoesNotContain("ui_talk", tree);
            Assert.DoesNotContain("bgbg", tree);
            h.NoErrors();
        }

        [Fact]
        public void EnglishTextIsPagedAtTheLastSpaceThatFits()
        {
            const string text = "The spring came early to the old school on the hill, and the teacher walked up the stone steps with a small bag in one hand.";
            // A temporary prefs file sets the language folder to EN/.
            var prefs = Path.GetTempFileName();
            File.WriteAllText(prefs, "{\"mylanguage\":\"EN/\"}");
            using var h = new Harness(("UNITY_PREFS", prefs));
            h.Server.Save["endstart"] = "2";
            h.Server.Save["event"] = "*day\n[showtalk]\n" + text + "[p]\n[s]\n";
            h.Boot();
            h.Do("click ui_opg1/opbt0/Button");
            // The first page breaks at the space at index 94, after "steps": text[..94] ends
            // before that space, and the second page, text[94..], begins with it.
            Assert.Equal(text[..94], Harness.Text("ui_talk/image/Text0"));
            h.Do("click screentouch");
            Assert.Equal(text[94..], Harness.Text("ui_talk/image/Text0"));
            File.Delete(prefs);
            h.NoErrors();
        }

        [Fact]
        public void NamingCutsTheFieldAlertsWhenEmptyAndKeepsTheName()
        {
            using var h = Start(("event", "*startgame\n[shownameedit]\n[showtalk]\n[var_heroine_name]\n[p]\n"));
            // An empty name shows the alert and keeps the editor open.
            Assert.Contains("請輸入名字。", Do(h, "click ui_nameedit/bg/Button"));
            // A four-character name is cut to its first three after a short wait, and that name is
            // shown and stored in gamestart.sf.
            Assert.Contains("[input \"柳如眉\"]", Do(h, "click ui_alert/button", "type ui_nameedit/bg/InputField 柳如眉兒", "wait 0.1"));
            var tree = Do(h, "click ui_nameedit/bg/Button");
            Assert.DoesNotContain("ui_nameedit", tree);
            Assert.Contains("Text0 \"柳如眉\"", tree);
            Assert.Equal("柳如眉", gamestart.sf["heroine_name"]);
            h.NoErrors();
        }

        [Fact]
        public void KeptCharactersAreChosenUpToThreeWithoutTwinNamesAndPosted()
        {
            var rows = new[] { ("-1", ""), ("201", "小雪"), ("202", "小雪"), ("203", "阿光"), ("204", "小芳"), ("205", "阿明") };
            // Each row i fills slot i+1 with its id, name and c flag. Slot 1 holds -1, slots 2 and
            // 3 share a name, and slot 7 is left empty.
            var save = rows.SelectMany((r, i) => new[] { ($"item1_{i + 1}", r.Item1), ($"item1_{i + 1}name", r.Item2), ($"item1_{i + 1}c", "1") }).Append(("item1_7", "")).ToArray();
            using var h = Start(save);
            Do(h, "click screentouch", "click screentouch", "click screentouch", "type ui_nameedit/bg/InputField 柳如眉", "click ui_nameedit/bg/Button");
            // skip brings the keep question forward.
            Assert.Contains("要讓收藏的孩子來書院嗎？", Do(h, "click ui_talk/skip"));
            var tree = Do(h, "click ui_yesorno/bg/Button1");
            Assert.Contains("enterbt\n", tree);
            Assert.Contains("0/3", tree);
            // Slot 3 is refused because slot 2, with the same name, is already chosen.
            Assert.Contains("已經選了同名的孩子。", Do(h, $"click {Keep}2", $"click {Keep}3"));
            // After slots 2, 4 and 6 the count is 3/3, so slot 5 is not taken and gets no Image.
            tree = Do(h, "click ui_alert/button", $"click {Keep}4", $"click {Keep}6", $"click {Keep}5");
            Assert.Contains("3/3", tree);
            Assert.Null(Example.Player.Find($"{Keep}5/Image"));
            tree = Do(h, "click ui_keep/enterbt", "wait 2");
            // The slots were clicked as 2, 4, 6 but are posted highest first as 6, 4, 2, and
            // creatcha.php carries the typed name.
            Assert.Equal("{\"n0\":6,\"n1\":4,\"n2\":2,\"la\":\"CHZ/\"}", h.Posted("usekeep.php").Single().Form["data"]);
            Assert.Contains("\"heroine_name\":\"柳如眉\"", h.Posted("creatcha.php").Single().Form["data"]);
            foreach (var name in new[] { "阿明", "阿光", "小雪" }) Assert.Contains(name, tree);
            // Slot 4 is marked -1 once used.
            Assert.Equal("-1", h.Server.Save["item1_4"]);
            h.NoErrors();
        }

        [Fact]
        public void WithoutKeptCharactersNewOnesAreCreatedUnderTheSavedName()
        {
            // Slot 1 is -1 and slot 2 is empty, so there is no kept character to use. The name
            // editor is confirmed without typing, and the saved name is sent.
            using var h = Start(("event", "*startgame\n[shownameedit]\n[creat4cha]\n"), ("heroine_name", "阿蘭"), ("item1_1", "-1"), ("item1_2", ""));
            var tree = Do(h, "click ui_nameedit/bg/Button", "wait 2");
            Assert.Contains("\"heroine_name\":\"阿蘭\"", h.Posted("creatcha.php").Single().Form["data"]);
            // No usekeep.php request is made, three new characters are created, and endstart
            // becomes 2.
            Assert.Empty(h.Posted("usekeep.php"));
            foreach (var name in new[] { "沈逸之", "周明遠", "韓子瞻" }) Assert.Contains(name, tree);
            Assert.Equal("2", h.Server.Save["endstart"]);
            h.NoErrors();
        }
    }
}
