// J11 main screen, J12 sound, J13 rest, J14 bag, J15 information, J16 character card, J17 room menu and profile; the rules they rest on.
using Example;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    /// <summary>
    /// Each test gets a fresh harness through Harness.MainScreen, so every run has its own data
    /// directory and the game's static fields reset. It then drives the screens with path-based
    /// click commands and checks the scene tree, the save the server holds and the forms posted.
    /// Every test ends with NoErrors, so any error the engine logged fails it even when all the
    /// other asserts pass.
    /// </summary>
    public class MainTests
    {
        /// <summary>
        /// Narrows MainScreen's server callback to the save dictionary alone. MainScreen writes
        /// endstart "2" before calling set, so a test may still override it. A null set leaves the
        /// save as the server starts it.
        /// </summary>
        static Harness BootToMainScreen(Action<Dictionary<string, string>> set = null) { return Harness.MainScreen(s => set?.Invoke(s.Save)); }

        /// <summary>
        /// Takes the last post to file and parses its data form field as a JSON object of integers.
        /// Last throws when nothing was posted to that file, so a missing request fails here rather
        /// than at the compare.
        /// </summary>
        static Dictionary<string, int> Data(Harness h, string file) => JsonConvert.DeserializeObject<Dictionary<string, int>>(h.Posted(file).Last().Form["data"]);

        [Fact]
        public void MainScreenShowsTopBarSideButtonsCardsAndThePoet()
        {
            // Month 10 and day 21 must come back as the matching date texts below. The quotes in
            // those checks make them match whole text values in the tree dump, not parts of longer
            // texts.
            using var h = BootToMainScreen(s => { s["mon"] = "10"; s["day"] = "21"; s["cha3_equit"] = "2"; s["cha1_act"] = "1"; });
            var tree = h.Tree();
            foreach (var t in new[] { "\"十月\"", "\"二十一日\"", "休息", "背包", "資訊", "詩人", "旅人" }) Assert.Contains(t, tree);
            // Top-bar money and fish are compared with the save's raw strings, so the bar must
            // show them with no formatting.
            Assert.Equal(h.Server.Save["money"], Text("ui_top/bg/Image/Text"));
            Assert.Equal(h.Server.Save["fish"], Text("ui_top/bg/Image1/Text"));
            Assert.Equal(h.Server.Save["cha1_name"], Text("ui_main/ui_mainbt1/Text1"));
            // With cha3_equit "2" the third card is expected to be absent. Character 1's badge
            // shows its label fully opaque, while character 2's badge is kept but hidden at alpha
            // 0.
            Assert.Null(Player.Find("ui_main/ui_mainbt3"));
            Assert.Equal("打工", Text("ui_mainbt1/Image/Text1"));
            Assert.Equal(1f, Player.Find("ui_mainbt1/Image").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, Player.Find("ui_mainbt2/Image").GetComponent<CanvasGroup>().alpha);
            Assert.NotNull(Player.Find("bg"));
            h.NoErrors();
        }

        [Fact]
        public void SoundTogglesSetTheirVolumeAndAreKeptAcrossARestart()
        {
            using var h = BootToMainScreen();
            // Opens the sound panel from the top bar and presses both toggles once, which the
            // asserts read as muting the bgm and se1 sources.
            h.Do("click ui_top/bg/Button");
            h.Do("click ui_musicset/Image/Button1");
            h.Do("click ui_musicset/Image/Button2");
            Assert.Equal(0f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            Assert.Equal(0f, GameObject.Find("se1").GetComponent<AudioSource>().volume);
            // A click on the panel itself, outside its buttons, is expected to close it.
            h.Do("click ui_musicset");
            Assert.Null(Player.Find("ui_musicset"));
            h.NoErrors();
            // Boots again in the same harness, with the same server, data directory and prefs, so
            // the muted volumes must be restored at start.
            h.Boot();
            Assert.Equal(0f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            Assert.Equal(0f, GameObject.Find("se1").GetComponent<AudioSource>().volume);
            // From the title back to the main screen, one toggle turns music on again. The stored
            // music pref is expected to read 2 in that state.
            h.Do("click ui_opg1/opbt0/Button");
            h.Do("click ui_top/bg/Button");
            h.Do("click ui_musicset/Image/Button1");
            Assert.Equal(1f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            Assert.Equal(2, PlayerPrefs.GetInt("music"));
            h.NoErrors();
        }

        [Fact]
        public void RestRunsItsEventThenShowsThePayAndAdvancesTime()
        {
            using var h = BootToMainScreen();
            // The rest button first runs its event text and removes the main screen. The pay text
            // only comes after a screen touch advances the event.
            h.Do("click ui_sys/Button1");
            Assert.Contains("今天不上課，到店裡幫忙了半天。", h.Tree());
            Assert.Null(Player.Find("ui_main"));
            h.Do("click screentouch");
            Assert.Contains("幫忙看店，賺了200元。", h.Tree());
            // The save's starting money plus the 200 pay must give 700. showrest.php and
            // addtime.php must each be posted exactly once, so the event may not repeat either
            // request.
            Assert.Equal("700", h.Server.Save["money"]);
            Assert.Single(h.Posted("showrest.php"));
            Assert.Single(h.Posted("addtime.php"));
            h.NoErrors();
        }

        [Fact]
        public void BagShowsKeptBooksAndItemsUsesAnItemGoesBackAndRestarts()
        {
            // Character 3 has no button in the item picker, which is filled again after each use.
            using var h = BootToMainScreen(s => { s.Remove("item1_4"); s["cha1_height"] = "-2"; s["cha3_equit"] = "2"; });
            // The bag opens on the character list. Its button names are compared in order, so the
            // picker's order is part of the check.
            h.Do("click ui_sys/Button2");
            Assert.Equal("2/5", Text("ui_item/ui_item_num"));
            Assert.Equal(new[] { "阿光", "小雪" }, Player.Find("ui_item/Image/scrollrect/content").GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text));
            // bt2 switches to books: one kept book shows and another does not. bt3 switches to
            // items.
            h.Do("click ui_item/bt2");
            var tree = h.Tree();
            Assert.Contains("棋譜入門", tree);
            Assert.DoesNotContain("詩選", tree);
            h.Do("click ui_item/bt3");
            // Item 4 is listed with count 2, and the item 1 button is shown but cannot be pressed.
            Assert.Equal("X 2", Text("ui_itembt4/Text3"));
            Assert.False(Player.Find("ui_itembt1").GetComponent<Button>().Clickable);
            // Using item 4 on character 1 posts fgnum 1 and itemnum 4. The height goes from -2 to
            // -1.9, a step of +0.1, and the count drops from 2 to 1 both in the prompt and in the
            // list after the prompt closes.
            h.Do("click ui_itembt4");
            Assert.Contains("要對誰使用長高藥\\n（X2）呢？", h.Tree());
            h.Do("click ui_choosefg/ui_mainbt1");
            Assert.Equal(new Dictionary<string, int> { ["fgnum"] = 1, ["itemnum"] = 4 }, Data(h, "useitem.php"));
            Assert.Equal("-1.9", h.Server.Save["cha1_height"]);
            Assert.Contains("（X1）", Text("ui_choosefg/Image/Text"));
            h.Do("click ui_choosefg/Image/Button");
            Assert.Equal("X 1", Text("ui_itembt4/Text3"));
            // Back closes the bag and brings back the main screen's cards.
            h.Do("click ui_item/backbt");
            Assert.Null(Player.Find("ui_item"));
            Assert.NotNull(Player.Find("ui_main/ui_mainbt1"));
            // Item 12 asks for confirmation. Yes posts restart.php once, sets endstart to "3" and
            // replaces the bag with ui_recokeep.
            h.Do("click ui_sys/Button2");
            h.Do("click ui_item/bt3");
            h.Do("click ui_itembt12");
            h.Do("click ui_yesorno/bg/Button1");
            Assert.Single(h.Posted("restart.php"));
            Assert.Equal("3", h.Server.Save["endstart"]);
            Assert.NotNull(Player.Find("ui_recokeep"));
            Assert.Null(Player.Find("ui_item"));
            h.NoErrors();
        }

        [Fact]
        public void ItemsRefuseWhatTheCharacterCannotTakeAndAnEmptyCount()
        {
            // Each of items 4, 5 and 6 starts with a count of 1. The heights and bval values are
            // set so that each refusal below is reached.
            using var h = BootToMainScreen(s =>
            {
                s["item3_4"] = "1"; s["item3_5"] = "1"; s["item3_6"] = "1";
                s["cha1_height"] = "-2"; s["cha1_bval"] = "1.08"; s["cha2_height"] = "-1.2"; s["cha2_bval"] = "0.62";
            });
            h.Do("click ui_sys/Button2");
            h.Do("click ui_item/bt3");
            // Use optionally closes the picker and opens another item's picker, picks character
            // cha, then checks the alert text. A null alert means no ui_alert must appear.
            void Use(string item, int cha, string alert)
            {
                if (item != null) { h.Do("click ui_choosefg/Image/Button"); h.Do("click ui_itembt" + item); }
                h.Do("click ui_choosefg/ui_mainbt" + cha);
                Assert.Equal(alert, Player.Find("ui_alert") ? Text("ui_alert/button/Image/Text") : null);
                h.Do("click ui_alert/button");
            }
            // Item 4 is refused for character 3 and for character 2 at height -1.2. It then
            // succeeds once for character 1, taking the count from 1 to 0, and is refused as used
            // up on the next try.
            h.Do("click ui_itembt4");
            Use(null, 3, "這個孩子不能使用道具。");
            Use(null, 2, "已經長到最高了。");
            Use(null, 1, null);
            Use(null, 1, "道具已經用完了。");
            // Item 5 on character 1 at bval 1.08 and item 6 on character 2 at bval 0.62 each draw
            // their own limit alert.
            Use("5", 1, "已經不能再白了。");
            Use("6", 2, "已經不能再深了。");
            // Only one useitem.php post so far: refusals must be decided before anything is
            // posted.
            Assert.Single(h.Posted("useitem.php"));
            // Item 6 on character 1 succeeds: bval goes from 1.08 to 1.04, a step of -0.04, its
            // count goes to 0, and the picker stays open.
            Use(null, 1, null);
            Assert.Equal("1.04", h.Server.Save["cha1_bval"]);
            Assert.Equal("0", h.Server.Save["item3_6"]);
            Assert.NotNull(Player.Find("ui_choosefg/ui_mainbt1"));
            h.NoErrors();
        }

        [Fact]
        public void InformationListsNoticesAndPagesRecordsFiftyAtATime()
        {
            // The notices are compared as one ordered array, so any extra, missing or reordered
            // text fails.
            using var h = BootToMainScreen();
            h.Do("click ui_sys/Button3");
            var notices = Player.Find("ui_info/Image/scrollrect/content").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "本週考官重視名聲。", "本週特色：小鎮的孩子參加二段的比賽。", "推薦名次：新手、三段、五段。", "新手流行穩健的下法",
                "見習流行長詩", "小鎮的孩子來店裡玩。", "商店進了新書。" }, notices);
            // The records tab opens on the newest page. The save holds 55 records, so the page
            // holds weeks 51 to 55, 5 entries. Its page button reads 51-100 and cannot be pressed
            // because it is the current page.
            h.Do("click ui_info/bt2");
            Assert.Equal("第五十五週\r\n阿光下棋得了第一。", Text("ui_infobt55/Text"));
            Assert.Equal(5, Player.Find("ui_info/Image/scrollrect/content").transform.childCount);
            Assert.Equal("51-100週", Text("ui_infobtb2/Text"));
            Assert.False(Player.Find("ui_infobtb2").GetComponent<Button>().Clickable);
            // Page 1 holds a full 50 records. The week 10 record has no card button, while week
            // 7's posts getrecha.php with "102" and opens a card that a tap closes.
            h.Do("click ui_infobtb1");
            Assert.Equal(50, Player.Find("ui_info/Image/scrollrect/content").transform.childCount);
            Assert.Equal("第十週\r\n阿光下棋得了第一。", Text("ui_infobt10/Text"));
            Assert.Null(Player.Find("ui_infobt10/Button"));
            h.Do("click ui_infobt7/Button");
            Assert.Equal("102", h.Posted("getrecha.php").Single().Form["data"]);
            Assert.NotNull(Player.Find("ui_chainfo/Canvas/button"));
            h.Do("click ui_chainfo/Canvas/button");
            Assert.Null(Player.Find("ui_chainfo"));
            h.Do("click ui_info/backbt");
            Assert.NotNull(Player.Find("ui_main"));
            h.NoErrors();
        }

        [Fact]
        public void RecordsFillingWholePagesOpenOnTheNewestPageWithNoEmptyOne()
        {
            // Records 51 to 100 are filled up to count and blank after it. Each iteration's using
            // disposes its harness at the end of the loop body.
            foreach (var count in new[] { 50, 100 })
            {
                using var h = BootToMainScreen(s => { for (int i = 51; i <= 100; i++) s["re" + i + "t"] = i <= count ? "紀錄" + i : ""; });
                h.Do("click ui_sys/Button3");
                h.Do("click ui_info/bt2");
                // A full newest page shows 50 records, including record count. Image1 is expected
                // only when the records go past 50. For 100 there is no third page button (100 /
                // 50 + 1 = 3), and for 50 none after the first, so no empty page is offered.
                Assert.Equal(50, Player.Find("ui_info/Image/scrollrect/content").transform.childCount);
                Assert.NotNull(Player.Find("ui_infobt" + count));
                Assert.Equal(count > 50, Player.Find("ui_info/Image1") != null);
                Assert.Null(Player.Find("ui_infobtb" + (count / 50 + 1)));
                h.NoErrors();
            }
        }

        [Fact]
        public void CharacterCardsOfAKeptAndAFixedCharacterAreComposedAndClosedByATap()
        {
            // A card opened from the bag is built at 1334 by 750 with no inner button. The save
            // already has this character, so nothing is fetched, and no ui_chainfoimg(Clone)
            // object is left in the scene.
            using var h = BootToMainScreen();
            h.Do("click ui_sys/Button2");
            h.Do("click ui_itembt1/Button");
            var card = Player.Find("ui_chainfo/Canvas/button/Image").GetComponent<Image>();
            Assert.Equal((1334, 750), ((int)card.sprite.rect.width, (int)card.sprite.rect.height));
            Assert.Null(Player.Find("ui_chainfo/Canvas/button/Button"));
            Assert.Empty(h.Posted("getrecha.php"));
            Assert.Null(GameObject.Find("ui_chainfoimg(Clone)"));
            h.Do("click ui_chainfo/Canvas/button");
            Assert.Null(Player.Find("ui_chainfo"));
            // A kept character the save carries no fields of is fetched.
            h.Do("click ui_itembt4/Button");
            // Character 103 is fetched with getrecha.php. The wait icon must be gone once the card
            // has its image.
            Assert.Equal("103", h.Posted("getrecha.php").Single().Form["data"]);
            Assert.NotNull(Player.Find("ui_chainfo/Canvas/button/Image").GetComponent<Image>().sprite);
            Assert.Null(Player.Find("waiticon"));
            h.Do("click ui_chainfo/Canvas/button");
            h.Do("click ui_item/backbt");
            h.Do("click ui_sys/Button3");
            h.Do("click ui_info/bt2");
            // Record 52's button on the information screen also builds a card image.
            h.Do("click ui_infobt52/Button");
            Assert.NotNull(Player.Find("ui_chainfo/Canvas/button/Image").GetComponent<Image>().sprite);
            h.NoErrors();
        }

        [Fact]
        public void RoomMenuOffersProfileOnlyWhenBusyAndTheProfileShowsItsRanks()
        {
            // With cha2_act "4", character 2's menu offers only the profile entry, and clicking
            // the menu closes it. Character 1's menu offers entering the room and the profile.
            using var h = BootToMainScreen(s => s["cha2_act"] = "4");
            h.Do("click ui_main/ui_mainbt2");
            Assert.Equal(new[] { "資料" }, Player.Find("ui_blankbt").GetComponentsInChildren<Text>().Select(t => t.text));
            h.Do("click ui_blankbt");
            Assert.Null(Player.Find("ui_blankbt"));
            h.Do("click ui_main/ui_mainbt1");
            Assert.Equal(new[] { "進入房間", "資料" }, Player.Find("ui_blankbt").GetComponentsInChildren<Text>().Select(t => t.text));
            h.Do("click ui_blankbt/ui_listbt1");
            Assert.Null(Player.Find("ui_blankbt"));
            // Each profile row is checked by its index and its value text. Rows 3 to 8 and 13 are
            // left to other tests.
            foreach (var (row, text) in new[] { ("1", "林子衡"), ("2", "本地"), ("9", "喜歡"), ("10", "普通"), ("11", "不喜歡"), ("12", "很好"), ("14", "江南杭州") })
                Assert.Equal(text, Text("ui_fginfo/Text" + row + "/Text"));
            h.Do("click ui_fginfo/Button");
            // The ranks list is expected to hold 9 rows. The first row uses a warm opaque colour
            // and the second a grey one at alpha 192.
            Assert.Equal(9, Player.Find("ui_relist/Image/scrollrect/content").transform.childCount);
            Assert.Equal(new Color32(255, 238, 184, 255), (Color32)Player.Find("ui_relist/Image/scrollrect/content/ui_itembt1").GetComponent<Text>().color);
            Assert.Equal(new Color32(221, 221, 221, 192), (Color32)Player.Find("ui_relist/Image/scrollrect/content/ui_itembt2").GetComponent<Text>().color);
            h.Do("click ui_relist/backbt");
            h.Do("click ui_fginfo");
            Assert.Null(Player.Find("ui_fginfo"));
            // The poet's profile shows its own place and mood texts.
            h.Do("click ui_main/ui_mainbt4");
            h.Do("click ui_blankbt/ui_listbt1");
            Assert.Equal("旅人", Text("ui_fginfo/Text2/Text"));
            Assert.Equal("低落", Text("ui_fginfo/Text12/Text"));
            h.Do("click ui_fginfo");
            h.Do("click ui_main/ui_mainbt1");
            // listbt0 on character 1's menu enters the room, posting intoroom.php with "1".
            h.Do("click ui_blankbt/ui_listbt0");
            Assert.Equal("1", h.Posted("intoroom.php").Single().Form["data"]);
            h.NoErrors();
        }

        // reexp sets the level bars (999 caps them), reheight the height, feel the mood band; the poet after its ending.
        [Fact]
        public void ProfileBarsHeightAndMoodFollowTheirRules()
        {
            // Each row gives the save fields, the height text expected and both bar fills. The
            // three heights fit 20 cm per unit: -2.7, -2 and -1.69 give 160, 174 and 180 cm. feel
            // 5, 16 and 41 give three different moods.
            var cases = new (string height, string fame, string exp1, string commu, string exp2, string feel, string shown, float bar1, float bar2, string mood)[]
            {
                ("-2.7", "150", "163", "50", "33", "5", "5尺3(160cm)", 0.5f, 0.5f, "很好"),
                ("-2", "999", "0", "1", "5", "16", "5尺8(174cm)", 1f, 0.5f, "普通"),
                ("-1.69", "0", "5", "-1", "10", "41", "6尺(180cm)", 0.5f, 1f, "很差"),
            };
            // Each case boots its own harness, which is disposed at the end of that iteration.
            for (int i = 0; i < cases.Length; i++)
            {
                var c = cases[i];
                using var h = BootToMainScreen(s =>
                {
                    (s["cha1_height"], s["cha1_fame"], s["cha1_game1exp"], s["cha1_commu"], s["cha1_game2exp"], s["cha1_feel"]) = (c.height, c.fame, c.exp1, c.commu, c.exp2, c.feel);
                    s["cha1_game3exp"] = "75"; s["poetend1"] = "2";
                });
                h.Do("click ui_main/ui_mainbt1");
                h.Do("click ui_blankbt/ui_listbt1");
                Assert.Equal(c.shown, Text("ui_fginfo/Text13/Text"));
                Assert.Equal(c.bar1, Player.Find("ui_fginfo/Text4/Image/Image").GetComponent<Image>().fillAmount, 3);
                Assert.Equal(c.bar2, Player.Find("ui_fginfo/Text5/Image/Image").GetComponent<Image>().fillAmount, 3);
                // cha1_game3exp is 75 in every case, and its bar is always expected at 0.25.
                Assert.Equal(0.25f, Player.Find("ui_fginfo/Text6/Image/Image").GetComponent<Image>().fillAmount, 3);
                Assert.Equal(c.mood, Text("ui_fginfo/Text12/Text"));
                // The level text's outline takes the given colour only in the fame 999 case.
                Assert.Equal(c.fame == "999", Player.Find("ui_fginfo/Text4/Text").GetComponent<Outline>().effectColor == new Color32(96, 77, 77, 255));
                if (i == 0)
                {
                    // The poet's profile is the same in every case: checked once.
                    h.Do("click ui_fginfo");
                    h.Do("click ui_main/ui_mainbt4");
                    h.Do("click ui_blankbt/ui_listbt1");
                    Assert.Equal("很好", Text("ui_fginfo/Text12/Text"));
                    Assert.Equal("終於寫完了那首長詩，心情很好。", Text("ui_fginfo/Text3/Text"));
                }
                h.NoErrors();
            }
        }
    }
}
