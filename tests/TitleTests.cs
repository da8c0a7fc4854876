// J2 language, J3 log in and change password, J4 sign up, J5 website, J6 rewards; the account checks.
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the title screen through the harness the way a player would, then reads back the
    /// rendered view tree, the form fields posted to the fake server, the server's stored state and
    /// PlayerPrefs. Each test boots its own Harness, acts with `click`/`type` commands, and ends
    /// with `NoErrors`. Server data is seeded before the UI fetches it. It is seeded after `Boot`
    /// when the fetch happens on a later click, as with rewards and login. It is seeded before
    /// `Boot` when startup loads the text, as with `Af`. `Fill` is the shared way to submit a login
    /// or sign-up form, so the tests that use it depend on its field and button naming.
    /// </summary>
    public class TitleTests
    {
        /// <summary>
        /// Lowercase hex MD5 of the UTF-8 bytes, used to check that the server's user table holds
        /// this digest of the sign-up password rather than the typed text.
        /// </summary>
        static string Md5(string s) => Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(s)));

        /// <summary>
        /// Types each value into `inputtext1`, `inputtext2`, … in argument order and then clicks
        /// `bt2`. For example, `Fill(h, "ui_login", a, b)` puts a in the name field and b in the
        /// password field before submitting.
        /// </summary>
        static void Fill(Harness h, string view, params string[] values)
        {
            for (int i = 0; i < values.Length; i++) h.Do($"type {view}/bg/inputtext{i + 1}/InputField {values[i]}");
            h.Do($"click {view}/bg/bt2");
        }

        [Fact]
        public void LanguageSwapsTheTitleAndIsKept()
        {
            using var h = new Harness().Boot();
            h.Do("click ui_opg1/opbt4");
            h.Player.Settle(); // the opening plays again, close to the command's 5 s
            var tree = h.Tree();
            Assert.Contains("语言：简体", tree);
            Assert.DoesNotContain("語言：繁體", tree);
            // The chosen language reaches the server as the `la` form field of the next
            // `getaf.php` request.
            Assert.Equal("CHS/", h.Posted("getaf.php").Last().Form["la"]);
            h.NoErrors();
            // Booting the same harness again checks that the choice survives a restart: the
            // simplified text and the `CHS/` request come back without choosing it again.
            h.Boot();
            Assert.Contains("开始游戏", h.Tree());
            Assert.Equal("CHS/", h.Posted("getaf.php").Last().Form["la"]);
            h.NoErrors();
        }

        [Fact]
        public void LoginSavesTheUserRefreshesTheBadgeAndChangesPassword()
        {
            using var h = new Harness().Boot();
            // Seeded after boot but before login, because login refetches rewards. With this extra
            // entry the badge is expected to read 3.
            h.Server.Rewards["CHZ"].Add(new() { ["title"] = "t", ["text"] = "x", ["sqlid"] = "9", ["type"] = "1", ["id_c"] = "item1" });
            h.Do("click ui_opg1/opbt1");
            Fill(h, "ui_login", "player@example.com", "123456");
            var tree = h.Tree();
            Assert.Contains("登入成功！", tree);
            Assert.DoesNotContain("ui_login", tree);
            Assert.Contains("Text \"3\"", tree);
            Assert.Equal("player@example.com", PlayerPrefs.GetString("username"));
            // The reward refetch sends the saved username.
            Assert.Equal("player@example.com", h.Posted("getreward.php").Last().Form["username"]);
            h.Do("click ui_alert/button");
            h.Do("click ui_opg1/opbt1");
            // Once logged in, the login view comes back without its sign-up button.
            Assert.Null(Player.Find("ui_login/bt2"));
            // The reset-password button posts the saved username as `data` to `changepw.php`.
            h.Do("click ui_login/bg/bt3");
            Assert.Equal("player@example.com", h.Posted("changepw.php").Single().Form["data"]);
            Assert.Contains("重設密碼的信件已寄出", h.Tree());
            h.Do("click ui_alert/button");
            h.Do("click ui_login/bg/bt1");
            tree = h.Tree();
            Assert.DoesNotContain("ui_login", tree);
            Assert.Contains("opbt1 [button]", tree);
            h.NoErrors();
        }

        [Fact]
        public void SignUpRegistersShowsTermsAndGoesBackToLogin()
        {
            // Not booted yet, so the terms text can be set before startup loads it.
            using var h = new Harness();
            h.Server.Af["CHZ"]["ui_service"] = new string('條', 25);
            h.Boot();
            h.Do("click ui_opg1/opbt1");
            h.Do("click ui_login/bt2");
            h.Do("click ui_signin/bg/bt3");
            Assert.Contains(new string('條', 25), h.Tree());
            // The terms text box is expected to be (2 + 10) * 78 + 10 = 946 high for this
            // 25-character text.
            Assert.Equal((2 + 10) * 78 + 10, Player.Find("ui_service/Image/scrollrect/Text").GetComponent<RectTransform>().sizeDelta.y);
            h.Do("click ui_service/backbt");
            Assert.DoesNotContain("ui_service", h.Tree());
            h.Do("click ui_signin/bt2");
            Assert.Contains("ui_login", h.Tree());
            h.Do("click ui_login/bt2");
            Fill(h, "ui_signin", "new@example.com", "abc123", "abc123");
            var tree = h.Tree();
            Assert.Contains("註冊成功！", tree);
            Assert.DoesNotContain("ui_signin", tree);
            // The server keeps the MD5 digest of the password, not the password itself.
            Assert.Equal(Md5("abc123"), h.Server.Users["new@example.com"]);
            Assert.Equal("new@example.com", PlayerPrefs.GetString("username"));
            h.NoErrors();
        }

        [Fact]
        public void WebsiteOpensTheSiteAddress()
        {
            using var h = new Harness().Boot();
            h.Do("click ui_opg1/opbt2");
            Assert.Contains("open http://www.game-studio.example/mm/", Engine.Logs);
            h.NoErrors();
        }

        [Fact]
        public void ClaimingARewardPostsItFadesItsRowAndUpdatesTheBadge()
        {
            using var h = new Harness().Boot();
            h.Do("click ui_opg1/opbt3");
            var tree = h.Tree();
            Assert.Contains("ui_itembt1 [button]", tree);
            Assert.Contains("收藏禮物", tree);
            h.Do("click ui_reward/Image/scrollrect/content/ui_itembt2");
            Assert.Equal("2", h.Posted("getreward0.php").Single().Form["data"]);
            tree = h.Tree();
            Assert.DoesNotContain("ui_itembt2", tree);
            Assert.Contains("ui_itembt1", tree);
            Assert.Contains("Text \"1\"", tree);
            h.Do("click ui_reward/backbt");
            Assert.DoesNotContain("ui_reward", h.Tree());
            h.NoErrors();
        }

        [Fact]
        public void AccountChecksRefuseBadInput()
        {
            using var h = new Harness().Boot();
            h.Do("click ui_opg1/opbt1");
            // The first three cases are refused locally in this order: missing name, missing
            // password, then a name that is not an email address. Only the wrong-password case
            // reaches the server, which is why exactly one `login.php` post is expected
            // afterwards.
            foreach (var (name, pw, alert) in new[] { ("", "123456", "請輸入帳號。"), ("player@example.com", "", "請輸入密碼。"), ("player", "123456", "帳號必須是電子郵件地址。"), ("player@example.com", "654321", "帳號或密碼錯誤。") })
            {
                Fill(h, "ui_login", name, pw);
                Assert.Contains(alert, h.Tree());
                h.Do("click ui_alert/button");
            }
            Assert.Single(h.Posted("login.php"));
            h.Do("click ui_login/bt2");
            Fill(h, "ui_signin", "new@example.com", "abc123", "abc124");
            var tree = h.Tree();
            Assert.Contains("兩次輸入的密碼不一致。", tree);
            // "abc12" is a prefix of both typed passwords, so neither may show up anywhere in the
            // tree.
            Assert.DoesNotContain("abc12", tree);
            h.Do("click ui_alert/button");
            Fill(h, "ui_signin", "player@example.com", "abc123", "abc123");
            Assert.Contains("這個帳號無法註冊。", h.Tree());
            // No refused login or sign-up leaves a username saved.
            Assert.Equal("", PlayerPrefs.GetString("username"));
            h.NoErrors();
        }
    }
}
