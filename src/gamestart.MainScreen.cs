/*
 * Builds the main hub screen and the panels reached from it. showmain starts the hub music and
 * background, refreshes or creates the top bar through showtop0, then builds a side menu (rest,
 * items, info) and one button per character. Panels are located later by GameObject.Find using the
 * names assigned right after instantiation, so those names and the lookups must stay in step.
 * State comes from the string dictionaries sf, tf and af, and every panel is set to alpha 0 and
 * then handed to a FadeIn or FadeOut coroutine. The rest flow is chained: showrest fades the hub
 * out and names showrest1, which posts to the server, and showrest3 reports the money gained and
 * advances time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public partial class gamestart : MonoBehaviour {

    /// <summary>
    /// 用于主界面显示,生成主界面内容
    /// </summary>
    private void showmain() {
        //预加载 多语言与主界面bgm

        playbgm("bgm2");
        // The music starts and gettro runs before any UI is built, so both happen on every visit
        // to the hub.
        gettro("1");
        mylog("showmain");
        string bg = "bg1";
        // A time value of "3" selects the alternate background bg1_1, and any other value keeps
        // bg1; the same sf["time"] value also picks the clock icon in showtop0.
        if (sf["time"] == "3") {
            bg = "bg1_1";
        }
        StartCoroutine(fadeinbg(bg, string.Empty, 0.8f, 0f, 0f));
        // The tf["tempnum"] counter is reset to "0" on every return to the hub.
        tf["tempnum"] = "0";
        //显示上栏


        showtop0();


        //fish:梦石 money:金钱
        GameObject ui_sys = Instantiate((GameObject)myload("ui/ui_sys", typeof(GameObject)));
        // The panel is parented under myui before its RectTransform is set, so the scale, position
        // and anchored x of 361 are applied in the canvas's space. showmain's last line passes the
        // matching -361 to FadeIn.
        ui_sys.transform.SetParent(myui.transform);
        RectTransform rn0 = ui_sys.GetComponent<RectTransform>();
        rn0.localScale = new Vector3(1, 1, 1);
        rn0.localPosition = new Vector3(0, 0, 0);
        rn0.anchoredPosition = new Vector2(361, 0);
        ui_sys.name = "ui_sys";
        settext(ui_sys.transform.Find("Button1").Find("Text").gameObject.GetComponent<Text>(), af["ui_sysbt1"]);
        settext(ui_sys.transform.Find("Button2").Find("Text").gameObject.GetComponent<Text>(), af["ui_sysbt2"]);
        settext(ui_sys.transform.Find("Button3").Find("Text").gameObject.GetComponent<Text>(), af["ui_sysbt3"]);
        Button bns0 = ui_sys.transform.Find("Button1").gameObject.GetComponent<Button>();
        // Each of the three menu buttons plays the page sound first and then opens its panel:
        // Button1 opens rest, Button2 the item bag and Button3 info.
        bns0.onClick.AddListener(delegate {
            playse1("page", "0");
            showrest();
            return;
        });
        bns0 = ui_sys.transform.Find("Button2").gameObject.GetComponent<Button>();
        bns0.onClick.AddListener(delegate {
            playse1("page", "0");
            showitem();
            return;
        });
        bns0 = ui_sys.transform.Find("Button3").gameObject.GetComponent<Button>();
        bns0.onClick.AddListener(delegate {
            playse1("page", "0");
            showinfo();
            return;
        });
        // Alpha 0 hides the side menu until the FadeIn at the end of showmain, so it does not
        // flash in before its fade starts.
        ui_sys.GetComponent<CanvasGroup>().alpha = 0;

        //主界面模块ui
        GameObject ui_main = Instantiate((GameObject)myload("ui/ui_main", typeof(GameObject)));
        ui_main.transform.SetParent(myui.transform);
        RectTransform rn1 = ui_main.GetComponent<RectTransform>();
        rn1.localScale = new Vector3(1, 1, 1);
        rn1.localPosition = new Vector3(0, 0, 0);
        rn1.anchoredPosition = new Vector2(0, 0);
        // The zero offsetMin and offsetMax make the hub panel fill its parent exactly.
        rn1.offsetMin = new Vector2(0, 0);
        rn1.offsetMax = new Vector2(0, 0);
        ui_main.name = "ui_main";

        // Slots are numbered from 1 to _chanum, which matches the ui_mainbt1… child names in the
        // prefab. A character whose sf value cha{i}_equit is "2" has its slot destroyed, and every
        // other character gets a portrait, name, type label and an optional badge.
        for (int i = 1; i <= _chanum; i++) {
            if (sf["cha" + i + "_equit"] == "2") {
                Destroy(ui_main.transform.Find("ui_mainbt" + i).gameObject);
            }
            else {
                ui_main.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<Image>().sprite = getchas("cha" + i);
                RectTransform rn2 = ui_main.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<RectTransform>();
                // The portrait's vertical offset comes from the character's stored height. For a
                // height of 1.2, (-1.2 - 1.2) / 1.5 = -1.6, times 104 gives -166.4, plus 24 gives
                // -142.4, and the negation gives y = 142.4. A height of 2.7 gives y = 246.4.
                float y = -(24 + 104 * ((-strtonumf(sf["cha" + i + "_height"]) - 1.2f) / 1.5f));
                rn2.anchoredPosition = new Vector2(1, y);
                // SetNativeSize resets the image to the sprite's own pixel size, and the 1.2 scale
                // on the next line then enlarges it.
                ui_main.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<Image>().SetNativeSize();
                ui_main.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<RectTransform>().localScale = new Vector3(1.2f, 1.2f, 1);
                settext(ui_main.transform.Find("ui_mainbt" + i + "/Text1").gameObject.GetComponent<Text>(), sf["cha" + i + "_name"]);
                settext(ui_main.transform.Find("ui_mainbt" + i).Find("Text2").gameObject.GetComponent<Text>(), af["type" + sf["cha" + i + "_type"]]);
                // cantin(i) decides whether the badge is shown. When it is, Text1 comes from af
                // using the character's cha{i}_act value as the key suffix.
                if (cantin(i)) {
                    ui_main.transform.Find("ui_mainbt" + i).Find("Image").GetComponent<CanvasGroup>().alpha = 1;
                    settext(ui_main.transform.Find("ui_mainbt" + i).Find("Image").Find("Text0").GetComponent<Text>(), af["ui_mainbt_text0"]);
                    settext(ui_main.transform.Find("ui_mainbt" + i).Find("Image").Find("Text1").GetComponent<Text>(), af["ui_mainbt_text1_" + sf["cha" + i + "_act"]]);
                }
                else {
                    ui_main.transform.Find("ui_mainbt" + i).Find("Image").GetComponent<CanvasGroup>().alpha = 0;
                }
            }
        }
        // Slot 4 is not part of the character loop. Its portrait changes only when poetend1 is
        // "2", and its name and type text come from the fixed af keys poet_name and poet_type.
        if (sf["poetend1"] == "2") {
            ui_main.transform.Find("ui_mainbt4/mask/Image").GetComponent<Image>().sprite = (Sprite)myload("fg/fg_poet1_s", typeof(Sprite));
        }
        settext(ui_main.transform.Find("ui_mainbt4").Find("Text1").gameObject.GetComponent<Text>(), af["poet_name"]);
        settext(ui_main.transform.Find("ui_mainbt4").Find("Text2").gameObject.GetComponent<Text>(), af["poet_type"]);

        // Each listener calls cantin again at click time, so it uses the state at that moment
        // rather than the state when the hub was built.
        if (ui_main.transform.Find("ui_mainbt1")) {
            Button bn0 = ui_main.transform.Find("ui_mainbt1").gameObject.GetComponent<Button>();
            bn0.onClick.AddListener(delegate {
                playse1("page", "0");
                showroom(1, cantin(1));
                return;
            });
        }
        if (ui_main.transform.Find("ui_mainbt2")) {
            Button bn0 = ui_main.transform.Find("ui_mainbt2").gameObject.GetComponent<Button>();
            bn0.onClick.AddListener(delegate {
                playse1("page", "0");
                showroom(2, cantin(2));
                return;
            });
        }
        if (ui_main.transform.Find("ui_mainbt3")) {
            Button bn0 = ui_main.transform.Find("ui_mainbt3").gameObject.GetComponent<Button>();
            bn0.onClick.AddListener(delegate {
                playse1("page", "0");
                showroom(3, cantin(3));
                return;
            });
        }

        // Unlike slots 1–3, slot 4 works out its flag once at build time. pact0 is true only when
        // event_nopoet is "2".
        bool pact0 = false;     //判断4角色之前是否有够
        if (sf["event_nopoet"] == "2") {
            pact0 = true;
        }
        if (pact0 == true) {
            ui_main.transform.Find("ui_mainbt4/Image").GetComponent<CanvasGroup>().alpha = 1;
            settext(ui_main.transform.Find("ui_mainbt4/Image/Text0").GetComponent<Text>(), af["ui_mainbt_text0"]);
            // The slot 4 badge text uses the fixed key ui_mainbt_text1_6 instead of a
            // per-character act value.
            settext(ui_main.transform.Find("ui_mainbt4/Image/Text1").GetComponent<Text>(), af["ui_mainbt_text1_6"]);
        }
        else {
            ui_main.transform.Find("ui_mainbt4/Image").GetComponent<CanvasGroup>().alpha = 0;
        }
        Button bn00 = ui_main.transform.Find("ui_mainbt4").gameObject.GetComponent<Button>();
        // The listener captures pact0 from build time, so showroom(4, …) receives the value
        // computed when the hub was drawn.
        bn00.onClick.AddListener(delegate {
            playse1("page", "0");
            showroom(4, pact0);
            return;
        });

        ui_main.GetComponent<CanvasGroup>().alpha = 0;
        // Both lookups find the panels by the names set earlier in this method. ui_sys is given
        // -361, which cancels the 361 anchored x it was placed at.
        StartCoroutine(FadeIn(GameObject.Find("ui_main"), 0.3f, string.Empty, 0, 0, false));
        StartCoroutine(FadeIn(GameObject.Find("ui_sys"), 0.3f, string.Empty, -361, 0, false));
    }
    /// <summary>
    /// 初始化主界面上栏信息
    /// </summary>
    private void showtop0() {
        // An existing top bar only has its text and icon refreshed. The music-settings listener is
        // attached only when the bar is created, so repeated calls to showmain do not add
        // duplicate click handlers.
        if (GameObject.Find("ui_top")) {
            GameObject ui_top1 = GameObject.Find("ui_top");
            settext(ui_top1.transform.Find("bg/Text1").gameObject.GetComponent<Text>(), remon());          //第?月
            settext(ui_top1.transform.Find("bg/Text3").gameObject.GetComponent<Text>(), reday());           //星期?
            // The clock icon's resource name is ui_timeico followed by the raw sf["time"] string.
            ui_top1.transform.Find("bg/timeimg").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/ui_timeico" + sf["time"], typeof(Sprite));
            settext(ui_top1.transform.Find("bg/Image/Text").gameObject.GetComponent<Text>(), sf["money"]);       //钱
            settext(ui_top1.transform.Find("bg/Image1/Text").gameObject.GetComponent<Text>(), sf["fish"]);
        }
        else {
            GameObject ui_top1 = Instantiate((GameObject)myload("ui/ui_top", typeof(GameObject)));
            ui_top1.transform.SetParent(myui.transform);
            // Resources.UnloadUnusedAssets runs right after the prefab is instantiated, here and
            // in the other panel builders.
            Resources.UnloadUnusedAssets();

            RectTransform rn0 = ui_top1.GetComponent<RectTransform>();
            rn0.localScale = new Vector3(1, 1, 1);
            rn0.localPosition = new Vector3(0, 0, 0);
            rn0.offsetMax = new Vector2(0, 0);
            rn0.offsetMin = new Vector2(0, 0);
            // The anchored y of 142 is matched by the -142 passed to FadeIn below.
            rn0.anchoredPosition = new Vector2(0, 142);
            ui_top1.name = "ui_top";
            settext(ui_top1.transform.Find("bg/Text1").gameObject.GetComponent<Text>(), remon());          //第?月
            settext(ui_top1.transform.Find("bg/Text3").gameObject.GetComponent<Text>(), reday());           //星期?
            ui_top1.transform.Find("bg/timeimg").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/ui_timeico" + sf["time"], typeof(Sprite));
            settext(ui_top1.transform.Find("bg/Image/Text").gameObject.GetComponent<Text>(), sf["money"]);       //钱
            settext(ui_top1.transform.Find("bg/Image1/Text").gameObject.GetComponent<Text>(), sf["fish"]);
            Button bns0 = ui_top1.transform.Find("bg/Button").gameObject.GetComponent<Button>();
            bns0.onClick.AddListener(delegate {
                playse1("page", "0");
                showmusicset();
                return;
            });
            ui_top1.GetComponent<CanvasGroup>().alpha = 0;
            StartCoroutine(FadeIn(GameObject.Find("ui_top"), 0.3f, string.Empty, 0, -142, false));
        }
    }
    private void showtop() {
        // showtop only starts a fade on the existing bar. It needs an object named ui_top to be
        // present, which showtop0 creates.
        StartCoroutine(FadeIn(GameObject.Find("ui_top"), 0.3f, string.Empty, 0, -142, false));
    }

    /// <summary>
    /// 音乐设置面板
    /// </summary>
    private void showmusicset() {
        // A new settings panel is created on each call. It is named ui_musicset so that
        // changemusic, changese and dismusicset can find it.
        GameObject ui_musicset = Instantiate((GameObject)myload("ui/ui_musicset", typeof(GameObject)));
        ui_musicset.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rn0 = ui_musicset.GetComponent<RectTransform>();
        rn0.localScale = new Vector3(1, 1, 1);
        rn0.localPosition = new Vector3(0, 0, 0);
        rn0.offsetMax = new Vector2(0, 0);
        rn0.offsetMin = new Vector2(0, 0);
        ui_musicset.name = "ui_musicset";
        settext(ui_musicset.transform.Find("Image/Button1/Text").gameObject.GetComponent<Text>(), af["ui_setmusic1"]);
        settext(ui_musicset.transform.Find("Image/Button2/Text").gameObject.GetComponent<Text>(), af["ui_setmusic2"]);

        Sprite spr1 = (Sprite)myload("ui/ui_opt", typeof(Sprite));
        Sprite spr2 = (Sprite)myload("ui/ui_opt_1", typeof(Sprite));
        // A value of 2 means on and shows the ui_opt sprite. Any other value shows ui_opt_1.
        if (_music == 2) {
            ui_musicset.transform.Find("Image/Button1").gameObject.GetComponent<Image>().sprite = spr1;
        }
        else {
            ui_musicset.transform.Find("Image/Button1").gameObject.GetComponent<Image>().sprite = spr2;
        }
        if (_se == 2) {
            ui_musicset.transform.Find("Image/Button2").gameObject.GetComponent<Image>().sprite = spr1;
        }
        else {
            ui_musicset.transform.Find("Image/Button2").gameObject.GetComponent<Image>().sprite = spr2;
        }
        Button bn00 = ui_musicset.transform.Find("Image/Button1").gameObject.GetComponent<Button>();
        bn00.onClick.AddListener(delegate {
            changemusic();
            return;
        });
        bn00 = ui_musicset.transform.Find("Image/Button2").gameObject.GetComponent<Button>();
        bn00.onClick.AddListener(delegate {
            changese();
            return;
        });
        // The Button on the panel root closes the panel, so a click that reaches the panel outside
        // the two toggles dismisses it.
        bn00 = ui_musicset.gameObject.GetComponent<Button>();
        bn00.onClick.AddListener(delegate {
            dismusicset();
            return;
        });
        StartCoroutine(FadeIn(ui_musicset, 0.3f, string.Empty, 0, 0, false));
    }

    /// <summary>
    /// 转换背景音乐开关
    /// </summary>
    private void changemusic() {
        // The flag toggles between 2 (on) and 1 (off), and any value other than 2 counts as off
        // and becomes on. The new value is written to PlayerPrefs under "music" and saved
        // immediately.
        if (_music == 2) {
            _music = 1;
            PlayerPrefs.SetInt("music", _music);
            PlayerPrefs.Save();
            // Sound is muted by setting the volume of the AudioSource on the object named bgm, so
            // the track keeps its place while silent.
            GameObject.Find("bgm").GetComponent<AudioSource>().volume = 0;
        }
        else {
            _music = 2;
            PlayerPrefs.SetInt("music", _music);
            PlayerPrefs.Save();
            GameObject.Find("bgm").GetComponent<AudioSource>().volume = 1;
        }
        Sprite spr1 = (Sprite)myload("ui/ui_opt", typeof(Sprite));
        Sprite spr2 = (Sprite)myload("ui/ui_opt_1", typeof(Sprite));
        // This lookup needs the settings panel to still exist, because the toggle is only
        // reachable from inside it.
        Image img0 = GameObject.Find("ui_musicset").transform.Find("Image/Button1").gameObject.GetComponent<Image>();
        if (_music == 2) {
            img0.sprite = spr1;
        }
        else {
            img0.sprite = spr2;
        }
    }

    /// <summary>
    /// Works like changemusic, but for the sound-effect flag _se: it stores the value under
    /// PlayerPrefs "se", sets the volume on the se1 source and updates Button2's sprite.
    /// </summary>
    private void changese() {
        if (_se == 2) {
            _se = 1;
            PlayerPrefs.SetInt("se", _se);
            PlayerPrefs.Save();
            GameObject.Find("se1").GetComponent<AudioSource>().volume = 0;
        }
        else {
            _se = 2;
            PlayerPrefs.SetInt("se", _se);
            PlayerPrefs.Save();
            GameObject.Find("se1").GetComponent<AudioSource>().volume = 1;
        }
        Sprite spr1 = (Sprite)myload("ui/ui_opt", typeof(Sprite));
        Sprite spr2 = (Sprite)myload("ui/ui_opt_1", typeof(Sprite));
        Image img0 = GameObject.Find("ui_musicset").transform.Find("Image/Button2").gameObject.GetComponent<Image>();
        if (_se == 2) {
            img0.sprite = spr1;
        }
        else {
            img0.sprite = spr2;
        }
    }



    private void dismusicset() {
        GameObject ui_musicset = GameObject.Find("ui_musicset");
        // The same object found by name is passed to FadeOut with the flag set to true. Nothing in
        // the menu code keeps a reference to the panel after this.
        StartCoroutine(FadeOut(ui_musicset, 0.3f, string.Empty, 0, 0, true, null));
    }


    private void showrest() {
        // The rest music starts at once, while the hub panels are still fading out.
        playbgm("bgm9");
        // The string argument names showrest1, the next step of the rest flow, so renaming either
        // one means updating the other. The side menu fades toward +361, the reverse of its entry
        // offset.
        StartCoroutine(FadeOut(GameObject.Find("ui_main"), 0.3f, "showrest1", 0, 0, true, null));
        StartCoroutine(FadeOut(GameObject.Find("ui_sys"), 0.3f, string.Empty, 361, 0, true, null));
        distop();
    }

    private void showrest1() {
        // The request is sent to showrest.php. The string arguments readevent1, showrest1 and
        // error_to_start are passed by name, and showrest1 is the name of this same method.
        StartCoroutine(getpost("showrest.php", true, "readevent1", "showrest1", "error_to_start", string.Empty, string.Empty, false));
    }

    private void showrest3() {
        // The message is built from sf["tempmoney"] before changemoney and addtime run, so it
        // shows the amount as it stood before those two calls.
        showalert(af["showrest1"] + sf["tempmoney"] + af["showrest2"], string.Empty, false, false);
        changemoney();
        addtime();
    }

    /// <summary>
    /// 用于打开背包
    /// </summary>
    private void showitem() {
        mylog("showitem");
        // The hub panels fade out while the bag panel is built on top of them, in the same call.
        StartCoroutine(FadeOut(GameObject.Find("ui_main"), 0.3f, string.Empty, 0, 0, true, null));
        StartCoroutine(FadeOut(GameObject.Find("ui_sys"), 0.3f, string.Empty, 361, 0, true, null));
        GameObject ui_item = Instantiate((GameObject)myload("ui/ui_item", typeof(GameObject)));
        ui_item.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rn0 = ui_item.GetComponent<RectTransform>();
        rn0.localScale = new Vector3(1, 1, 1);
        // The zero offsets stretch the bag panel to fill its parent.
        rn0.offsetMin = new Vector2(0, 0);
        rn0.offsetMax = new Vector2(0, 0);
        ui_item.name = "ui_item";

        // showitem1 finds the panel by the name set just above, so it has to start after the
        // rename.
        StartCoroutine(showitem1());
        StartCoroutine(FadeIn(ui_item, 0.3f, string.Empty, 0, 0, false));
    }

    private IEnumerator showitem1() {
        mylog("showitem1");
        GameObject uiitem0 = GameObject.Find("ui_item");
        GameObject content1 = uiitem0.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
        // A VerticalLayoutGroup left on content is destroyed first. Destroy only takes effect at
        // the end of the frame, so the yield lets it go before a GridLayoutGroup is added to the
        // same object.
        if (content1.GetComponent<VerticalLayoutGroup>()) {
            Destroy(content1.GetComponent<VerticalLayoutGroup>());
            yield return null;
        }
        if (!content1.GetComponent<GridLayoutGroup>()) {
            GridLayoutGroup gd0 = content1.AddComponent<GridLayoutGroup>();
            // Each grid cell is 308 by 528 with 45 by 25 spacing. These sizes only apply when the
            // grid group is created here.
            gd0.cellSize = new Vector2(308, 528);
            gd0.spacing = new Vector2(45, 25);
        }
        uiitem0.transform.Find("ui_item_num").gameObject.SetActive(true);
        settext(uiitem0.transform.Find("bt1").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt1"]);
        settext(uiitem0.transform.Find("bt2").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt2"]);
        settext(uiitem0.transform.Find("bt3").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt3"]);
        settext(uiitem0.transform.Find("backbt").Find("Text").gameObject.GetComponent<Text>(), af["ui_back"]);

        // The tab buttons are moved back to fixed positions each time this view is shown.
        uiitem0.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-495, -165);
        uiitem0.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-210, -153);
        uiitem0.transform.Find("bt3").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(75, -153);

        Button bn0 = uiitem0.transform.Find("bt2").gameObject.GetComponent<Button>();
        // Listeners are cleared before new ones are added, so running this again on the same panel
        // does not give a tab several handlers. bt1 is given no listener in this method.
        bn0.onClick.RemoveAllListeners();
        bn0.onClick.AddListener(delegate {
            playse1("page", "0");
            StartCoroutine(showitem2());
            return;
        });
        bn0 = uiitem0.transform.Find("bt3").gameObject.GetComponent<Button>();
        bn0.onClick.RemoveAllListeners();
        bn0.onClick.AddListener(delegate {
            playse1("page", "0");
            StartCoroutine(showitem3());
            return;
        });
        bn0 = uiitem0.transform.Find("backbt").gameObject.GetComponent<Button>();
        bn0.onClick.RemoveAllListeners();
        bn0.onClick.AddListener(delegate {
            playse1("page", "0");
            disitem();
            return;
        });

        GameObject content = uiitem0.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
        // Indexing by childCount works while destroying because Destroy is deferred and the
        // children stay in place until the frame ends.
        for (int i0 = 0; i0 < content.transform.childCount; i0++) {
            Destroy(content.transform.GetChild(i0).gameObject);
        }

        List<int> keepnum = new List<int>();
        int keepcount = 0;
        int i = 1;
        //读取所有门票及徽章
        while (sf["item1_" + i] != string.Empty) {
            if (sf["item1_" + i] != "-1") {
                keepnum.Add(i);
                keepcount++;
            }
            i++;
        }
        // Kept items are added in reverse order, so the highest index appears first in the grid;
        // in the example above, item 3 comes before item 1.
        for (int i0 = keepnum.Count - 1; i0 >= 0; i0--) {
            i = keepnum[i0];
            GameObject ui_keep_bt = Instantiate((GameObject)myload("ui/ui_keep_bt", typeof(GameObject)));
            ui_keep_bt.transform.SetParent(content.transform);
            ui_keep_bt.name = "ui_itembt" + i;
            RectTransform rn0 = ui_keep_bt.GetComponent<RectTransform>();
            rn0.localScale = new Vector3(1, 1, 1);
            // The Button on the card root is removed, so only the inner Button child reacts to
            // clicks.
            Destroy(ui_keep_bt.GetComponent<Button>());
            settext(ui_keep_bt.transform.Find("Text0").gameObject.GetComponent<Text>(), af["keep" + sf["item1_" + i + "c"]]); //上面的字：梦石/奖章。。。
            settext(ui_keep_bt.transform.Find("Text1").gameObject.GetComponent<Text>(), af["ui_item_bt1_t1"]);      //用途/套装效果
            settext(ui_keep_bt.transform.Find("Button/Text").gameObject.GetComponent<Text>(), sf["item1_" + i + "name"]);  //下面的具体名字
            ui_keep_bt.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/keep" + sf["item1_" + i + "c"], typeof(Sprite));
            ui_keep_bt.transform.Find("Image").gameObject.SetActive(false);
            Button bn1 = ui_keep_bt.transform.Find("Button").gameObject.GetComponent<Button>();
            bn1.onClick.RemoveAllListeners();
            // The value is copied into a local variable inside each pass, so every listener keeps
            // its own item. The loop variable i lives outside the loop, and capturing it would
            // leave every card seeing its last value.
            string temp1 = sf["item1_" + i];
            bn1.onClick.AddListener(delegate {
                showrecha(temp1);
                return;
            });
        }
        // The count is stored in tf as a string, and the label shows it against the capacity in
        // sf["keepbox"], for example "2/10".
        tf["tempkeepallnum"] = numtostr(keepcount);
        settext(uiitem0.transform.Find("ui_item_num").gameObject.GetComponent<Text>(), keepcount + "/" + sf["keepbox"]);

    }
}
