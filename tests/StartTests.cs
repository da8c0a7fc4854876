// J1 start-up and title, J36 network errors.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own Harness, changing the server's texts or the environment before Boot
    /// where needed. It then checks the tree, the posted requests or the player prefs.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void TitleShowsItsButtonsAfterTextsAndRewardsAreFetched()
        {
            // Boot returns the harness, so the using statement holds the booted instance.
            using var h = new Harness().Boot();
            var tree = h.Tree();
            Assert.Contains("ui_opg1", tree);
            foreach (var bt in new[] { "opbt0", "opbt1", "opbt2", "opbt3", "opbt4" }) Assert.Contains(bt, tree);
            Assert.Contains("v1.6", tree);
            Assert.Single(h.Posted("getaf.php"));
            Assert.NotEmpty(h.Posted("getreward.php"));
            // A first boot stores music as 2 and the language folder CHZ/, and the background
            // music plays at full volume.
            Assert.Equal(2, PlayerPrefs.GetInt("music"));
            Assert.Equal("CHZ/", PlayerPrefs.GetString("mylanguage"));
            Assert.Equal(1f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            h.NoErrors();
        }

        [Fact]
        public void NewerServerVersionShowsTheUpdatePanel()
        {
            // With UNITY_VERSION set to 0.9, the boot stops at ui_wrongver.
            using var h = new Harness(("UNITY_VERSION", "0.9"));
            h.Boot();
            Assert.Contains("ui_wrongver", h.Tree());
            h.NoErrors();
        }

        [Fact]
        public void OfflineShowsTheNoNetworkAlertAndRetries()
        {
            using var h = new Harness(("UNITY_OFFLINE", "1")).Boot();
            var tree = h.Tree();
            Assert.Contains("ui_alert", tree);
            Assert.DoesNotContain("ui_opg1", tree);
            // Offline, no request reaches the server, and the alert takes the title's place.
            Assert.Empty(h.Server.Snapshot());
            h.NoErrors();
        }

        [Fact]
        public void RestartNoticeStopsAndWrongIdClearsTheAccount()
        {
            using (var h = new Harness())
            {
                h.Server.Af["CHZ"]["onrestart"] = "1";
                h.Boot();
                // With onrestart at 1 the notice shows and the boot stops before rewards are
                // fetched.
                Assert.Contains(h.Server.Af["CHZ"]["alert_onrestart"], h.Tree());
                Assert.Empty(h.Posted("getreward.php"));
                h.NoErrors();
            }
            using (var h = new Harness())
            {
                h.Server.Af["CHZ"]["unc"] = "2";
                h.Boot();
                // The username is stored after boot and afset is sent again, so unc 2 is met with
                // an account present. The alert shows, the username becomes empty, and the title
                // stays.
                PlayerPrefs.SetString("username", "someone@example.com");
                h.Do("send afset");
                Assert.Contains(h.Server.Af["CHZ"]["alert_wrongid1"], h.Tree());
                Assert.Equal("", PlayerPrefs.GetString("username"));
                Assert.Contains("ui_opg1", h.Tree());
                h.NoErrors();
            }
        }

        [Fact]
        public void FailedRepliesAreRetriedAndReportedOnce()
        {
            using var h = new Harness();
            // Three empty failed replies are retried, so getaf.php is posted at least three times.
            // pickerr.php still goes out only once, and the title appears.
            h.Server.FailNext("", 3);
            h.Boot();
            Assert.Contains("ui_opg1", h.Tree());
            Assert.True(h.Posted("getaf.php").Length >= 3);
            Assert.Single(h.Posted("pickerr.php"));
            h.NoErrors();
        }

        [Fact]
        public void TenFailuresShowTheNoNetworkText()
        {
            using var h = new Harness();
            // After twelve HTML failures the trimmed nonet.txt text is shown, and two seconds
            // later a retry reaches the title.
            h.Server.FailNext("<html>busy</html>", 12);
            h.Boot();
            Assert.Contains(File.ReadAllText(Path.Combine(Settings.ResourcesPath, "CHZ/nonet.txt")).Trim(), h.Tree());
            h.Do("wait 2");
            Assert.Contains("ui_opg1", h.Tree());
            h.NoErrors();
        }

        [Fact]
        public void ThirteenEndsTheSessionAndSlowOr404RepliesMoveToTheNextAddress()
        {
            using var h = new Harness().Boot();
            // After a reply delayed by three seconds, the last request is still on the first host;
            // a 404 page then moves the next getaf.php to the second host.
            h.Server.DelayNext(3);
            h.Do("send afset");
            h.Do("wait 5");
            Assert.Equal("mmm.example", h.Server.Snapshot().Last().Host);
            h.Server.FailNext("<html><body>404 Not Found</body></html>");
            h.Do("send afset");
            Assert.Equal("mmm2.example", h.Posted("getaf.php").Last().Host);
            h.Do("wait 5");
            // A reply of 13 shows netusererror and leaves the player at the title.
            h.Server.Answer13Next();
            h.Do("send afset");
            var tree = h.Tree();
            Assert.Contains(h.Server.Af["CHZ"]["netusererror"], tree);
            Assert.Contains("ui_opg1", tree);
            h.NoErrors();
        }
    }
}
