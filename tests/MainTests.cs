// J11 main screen, J12 sound, J13 rest, J14 bag, J15 information, J16 character card, J17 room menu and profile; the rules they rest on.
using Example;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MainTests
    {
        // Starts the game with the save changed by set and plays from the title to the main screen.
        static Harness Main(Action<Dictionary<string, string>> set = null)
        {
            var h = new Harness();
            set?.Invoke(h.Server.Save);
            h.Boot();
            h.Do("click ui_opg1/opbt0/Button");
            Assert.NotNull(Player.Find("ui_main"));
            return h;
        }

        static string Text(string path) => Player.Find(path).GetComponent<Text>().text;
        static Dictionary<string, int> Data(Harness h, string file) => JsonConvert.DeserializeObject<Dictionary<string, int>>(h.Posted(file).Last().Form["data"]);

        [Fact]
        public void MainScreenShowsTopBarSideButtonsCardsAndThePoet()
        {
            using var h = Main(s => { s["mon"] = "10"; s["day"] = "21"; s["cha3_equit"] = "2"; });
            var tree = h.Tree();
            foreach (var t in new[] { "\"十月\"", "\"二十一日\"", "休息", "背包", "資訊", "詩人", "旅人" }) Assert.Contains(t, tree);
            Assert.Equal(h.Server.Save["money"], Text("ui_top/bg/Image/Text"));
            Assert.Equal(h.Server.Save["fish"], Text("ui_top/bg/Image1/Text"));
            Assert.Equal(h.Server.Save["cha1_name"], Text("ui_main/ui_mainbt1/Text1"));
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
            using var h = Main();
            h.Do("click ui_top/bg/Button");
            h.Do("click ui_musicset/Image/Button1");
            h.Do("click ui_musicset/Image/Button2");
            Assert.Equal(0f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            Assert.Equal(0f, GameObject.Find("se1").GetComponent<AudioSource>().volume);
            h.Do("click ui_musicset");
            Assert.Null(Player.Find("ui_musicset"));
            h.Boot();
            Assert.Equal(0f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            Assert.Equal(0f, GameObject.Find("se1").GetComponent<AudioSource>().volume);
            h.Do("click ui_opg1/opbt0/Button");
            h.Do("click ui_top/bg/Button");
            h.Do("click ui_musicset/Image/Button1");
            Assert.Equal(1f, GameObject.Find("bgm").GetComponent<AudioSource>().volume);
            Assert.Equal(2, PlayerPrefs.GetInt("music"));
            h.NoErrors();
        }
    }
}
