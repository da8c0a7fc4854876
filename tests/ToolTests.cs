// J34 back key, J35 signature check, J37 test event, J38 activation numbers, J39 FaceSwapper, J40 small components
// (those their animations call are tested where their views show: GameTests, EndingTests).
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Checks the remaining tools and small components through the same harness. Some tests use
    /// console commands (`send`, `key`, `tap`, `wait`). Others call `Player` directly when a test
    /// must stop mid-animation, as the face fade does. Results are read from the view tree,
    /// `Engine.Logs`, `Engine.QuitRequested`, PlayerPrefs, files under `Application.dataPath` and
    /// the components found by path. Tests that need the Android behaviour pass `UNITY_PLATFORM` to
    /// the Harness. Every test ends with `NoErrors`.
    /// </summary>
    public class ToolTests
    {
        /// <summary>
        /// Component lookup by scene path. The null-conditional yields null when `Player.Find`
        /// finds nothing.
        /// </summary>
        static T Of<T>(string path) where T : class { return Player.Find(path)?.GetComponent<T>(); }

        [Fact]
        public void BackKeyAsksToQuitNoClosesTheQuestionYesQuits()
        {
            using var h = new Harness(("UNITY_PLATFORM", "Android")).Boot();
            h.Do("send afset");
            h.Do("key escape");
            Assert.Contains("ui_yesorno\n    bg\n      Text \"要離開遊戲嗎？\"", h.Tree());
            // `Button0` answers no and only closes the question; `Button1` answers yes and
            // requests quit.
            h.Do("click ui_yesorno/bg/Button0");
            Assert.DoesNotContain("ui_yesorno", h.Tree());
            Assert.False(Engine.QuitRequested);
            h.Do("key escape");
            h.Do("click ui_yesorno/bg/Button1");
            Assert.True(Engine.QuitRequested);
            h.NoErrors();
        }

        [Fact]
        public void BackKeyIsIgnoredOffAndroid()
        {
            using var h = new Harness().Boot();
            h.Do("key escape");
            Assert.DoesNotContain("ui_yesorno", h.Tree());
            h.NoErrors();
        }

        [Fact]
        public void SignatureCheckRefusesOnTheStandInPhoneSoStartUpStopsAfterTheSettings()
        {
            // On Android the signature check refuses at startup. The uuid is still written, but no
            // request reaches the server and the title view never appears.
            using var h = new Harness(("UNITY_PLATFORM", "Android")).Boot();
            h.Do("wait 10");
            Assert.Contains("a6", Engine.Logs);
            Assert.NotEqual("", PlayerPrefs.GetString("uuid"));
            Assert.Empty(h.Server.Snapshot());
            Assert.DoesNotContain("ui_opg1", h.Tree());
            h.NoErrors();
        }

        [Fact]
        public void TestEventPostsComposesTheTestCharacterAndRunsItsScript()
        {
            using var h = new Harness().Boot();
            h.Do("send testevent0");
            // The posted `data` names character 2, and the same id is composed into `sf` with its
            // heroine name.
            Assert.Contains("\"chara\":\"2\"", Assert.Single(h.Posted("testevent.php")).Form["data"]);
            Assert.Equal(("2", "婉兒"), (gamestart.sf["cha0_chara"], gamestart.sf["heroine_name"]));
            var tree = h.Tree();
            Assert.Contains("這是測試事件", tree);
            Assert.Contains("name\n      Text0 \"" + gamestart.sf["cha0_name"] + "\"", tree);
            Assert.Contains("fg_c", tree);
            // Touching the screen ends the script, and its character layer `fg_c` goes away.
            h.Do("click ui_talk/sc/screentouch");
            Assert.DoesNotContain("fg_c", h.Tree());
            h.NoErrors();
        }

        [Fact]
        public void RannumPrintsNewNumbersOfItsFormNoneAlreadyKnown()
        {
            using var h = new Harness().Boot();
            // Known numbers are the lines of `CHS/actnum`, so their count includes any trailing
            // empty line.
            var known = Resources.Load<TextAsset>("CHS/actnum").text.Split('\n');
            int from = Engine.Logs.Count;
            h.Do("send rannum");
            var printed = Engine.Logs.Skip(from).ToArray();
            // The command logs three entries: the known count, then 100 distinct new numbers in
            // the form A + three digits, four digits and four digits, one per line and none
            // already known, then the same list with the spaces removed.
            Assert.Equal(known.Length.ToString(), printed[0]);
            var spaced = printed[1].Split('\n', StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(100, spaced.Distinct().Count());
            Assert.All(spaced, n => Assert.Matches(@"^A\d{3} \d{4} \d{4}$", n));
            Assert.Empty(spaced.Intersect(known));
            Assert.Equal(printed[1].Replace(" ", ""), printed[2]);
            h.NoErrors();
        }

        [Fact]
        public void FaceSwapperSwapsTheFaceWithAFadePlacesLayersLogsTapsAndWritesTheHair()
        {
            using var h = new Harness().Boot();
            const string face = "fg_myy/spine/chest/neck/face";
            // Sent directly and waited for 0.45 s so the fade can be caught halfway: the new face
            // in `tempface` is partly transparent while the old `faceimg` is still present.
            h.Player.Send("faceswapper.changepos0", null);
            h.Player.Wait(0.45f);
            var fading = Of<SpriteRenderer>(face + "/tempface");
            Assert.InRange(fading.color.a, 0.1f, 0.9f);
            Assert.NotNull(Of<SpriteRenderer>(face + "/faceimg"));
            Assert.Equal(2, Of<Animator>("fg_myy").GetInteger("posenum"));
            h.Player.Settle();
            // After settling, the fading renderer has become the only face child, fully opaque.
            Assert.Equal(1, Player.Find(face).transform.childCount);
            Assert.Same(fading, Of<SpriteRenderer>(face + "/faceimg"));
            Assert.Equal(1f, fading.color.a);
            Assert.Equal("fg_myy_face4", fading.sprite.name);
            // Without a number the pose goes back to 0 and face 0.
            h.Do("send faceswapper.changepos");
            Assert.Equal("fg_myy_face0", Of<SpriteRenderer>(face + "/faceimg").sprite.name);
            Assert.Equal(0, Of<Animator>("fg_myy").GetInteger("posenum"));

            h.Do("send faceswapper.creatcha");
            // Creating the character logs the first accessory's placement and puts the second at a
            // fixed local position, compared to three decimals in invariant format.
            Assert.Contains("myy_acc1_x0.785_y0.86", Engine.Logs);
            var p = Player.Find("myy_acc2").transform.localPosition;
            Assert.Equal("-0.505 1.74 -0.15", FormattableString.Invariant($"{p.x:0.###} {p.y:0.###} {p.z:0.###}"));
            h.Do("tap fg_myy/myy_body");
            // A tap logs the name of the part that was hit.
            Assert.Equal("myy_body", Engine.Logs.Last());

            h.Do("send faceswapper.creathair 1");
            // Writing the hair saves a PNG under `dataPath` and leaves no `hairimg` object in the
            // scene.
            Assert.True(File.Exists(Application.dataPath + "/fg1_hf1_temp.png"));
            Assert.Null(Player.Find("hairimg"));
            h.NoErrors();
        }

        [Fact]
        public void SmallComponentsEachDoTheirOneThing()
        {
            using var h = new Harness().Boot();
            h.Do("send obset.deleteself");
            // `deleteself` removes only its own component; the object stays.
            Assert.NotNull(Player.Find("obset"));
            Assert.Null(Of<obset>("obset"));

            h.Do("send showtest.btclick");
            var sprite = Of<SpriteRenderer>("temp1").sprite;
            // The button builds a sprite from the full 1024-wide `mm` texture and also writes it
            // out as `mm.png`.
            Assert.Equal(("mm", 1024f), (sprite.texture.name, sprite.rect.width));
            Assert.True(File.Exists(Application.dataPath + "/mm.png"));
            h.NoErrors();
        }
    }
}
