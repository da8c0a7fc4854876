/*
 * Builds three screens from the text table af, the saved state sf and the scratch table tf: a list
 * of collected books, a list of held items and coins, and an info list. Using an item is a chain
 * of calls. useitem stores the item number and opens the character chooser. A click there runs
 * useitem1, which checks the rules and builds a request. useitem3 posts it, and useitem4 or
 * useitem5 refresh the chooser. Each step reads tf keys written by the step before it, so they
 * must run in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using UnityEngine.Purchasing;

public partial class gamestart : MonoBehaviour
{
    /// <summary>
    /// Fills the panel with collected books. Destroy only takes effect at the end of the frame, so
    /// the yield lets the grid layout go before a vertical one is added to the same object.
    /// </summary>
    IEnumerator showitem2()
    {
        mylog("showitem2");
        GameObject uiitem = GameObject.Find("ui_item");
        uiitem.transform.Find("ui_item_num").gameObject.SetActive(false);
        GameObject content1 = uiitem.transform.Find("Image/scrollrect/content").gameObject;
        if (content1.GetComponent<GridLayoutGroup>())
        {
            Destroy(content1.GetComponent<GridLayoutGroup>());
            yield return null;
        }
        if (!content1.GetComponent<VerticalLayoutGroup>())
        {
            VerticalLayoutGroup vg = content1.AddComponent<VerticalLayoutGroup>();
            vg.childAlignment = TextAnchor.UpperCenter;
            vg.childControlWidth = true;
            vg.childControlHeight = false;
            vg.spacing = 10;
        }
        // bt1 carries the label of the list on screen, sits lower at y -165, and gets no listener
        // here. bt2 and bt3 switch to the other two lists, so the three buttons take turns between
        // showitem1, showitem2 and showitem3.
        settext(uiitem.transform.Find("bt1").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt2"]);
        settext(uiitem.transform.Find("bt2").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt1"]);
        settext(uiitem.transform.Find("bt3").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt3"]);
        settext(uiitem.transform.Find("backbt").Find("Text").gameObject.GetComponent<Text>(), af["ui_back"]);
        uiitem.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-210, -165);//相簿
        uiitem.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-495, -153);//道具
        uiitem.transform.Find("bt3").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(75, -153);//讀檔
        Button mybt = uiitem.transform.Find("bt2").gameObject.GetComponent<Button>();
        // The panel is rebuilt on every switch, so old handlers are removed first; otherwise one
        // click would start several coroutines.
        mybt.onClick.RemoveAllListeners();
        mybt.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            StartCoroutine(showitem1());
        });
        mybt = uiitem.transform.Find("bt3").gameObject.GetComponent<Button>();
        mybt.onClick.RemoveAllListeners();
        mybt.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            StartCoroutine(showitem3());
        });
        mybt = uiitem.transform.Find("backbt").gameObject.GetComponent<Button>();
        mybt.onClick.RemoveAllListeners();
        mybt.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            disitem();
        });

        //清理物件
        GameObject content = uiitem.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
        // Destroy is deferred, so childCount stays the same during the loop and indexing by i
        // reaches every old row.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        //生成成就書
        var count = strtonum(af["bookcount"]);
        // Books run from 1 to bookcount, and only those whose sf flag is exactly "1" get a row.
        for (int i = 1; i <= count; i++)
        {
            if (sf["item2_" + i] == "1")
            {
                GameObject F = Instantiate(myload("ui/ui_item_bt2", typeof(GameObject))) as GameObject;
                // SetParent keeps the world scale by default, so the local scale is reset to 1 to
                // undo any scaling by the parent.
                F.transform.SetParent(content.transform);
                F.name = "ui_itembt" + i;
                RectTransform trans = F.GetComponent<RectTransform>();
                trans.localScale = new Vector3(1, 1, 1);
                // Title and description come from keys book{i} and book{i}t, so i = 3 reads
                // af["book3"] and af["book3t"]. Every book shares the sprite ui/book1.
                settext(F.transform.Find("Text0").gameObject.GetComponent<Text>(), af["book" + i]);
                settext(F.transform.Find("Text1").gameObject.GetComponent<Text>(), af["book" + i + "t"]);
                F.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/book1", typeof(Sprite));
            }
        }
    }
    /// <summary>
    /// Lists held items, then coins. It uses the same layout swap and tab rotation as showitem2,
    /// with bt2 leading to showitem2 and bt3 to showitem1.
    /// </summary>
    IEnumerator showitem3()
    {
        mylog("showitem3");
        GameObject uiitem = GameObject.Find("ui_item");
        uiitem.transform.Find("ui_item_num").gameObject.SetActive(false);
        GameObject content1 = uiitem.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
        if (content1.GetComponent<GridLayoutGroup>())
        {
            Destroy(content1.GetComponent<GridLayoutGroup>());
            yield return null;
        }
        if (!content1.GetComponent<VerticalLayoutGroup>())
        {
            VerticalLayoutGroup vg = content1.AddComponent<VerticalLayoutGroup>();
            vg.childAlignment = TextAnchor.UpperCenter;
            vg.childControlWidth = true;
            vg.childControlHeight = false;
            vg.spacing = 10;
        }
        settext(uiitem.transform.Find("bt1").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt3"]);
        settext(uiitem.transform.Find("bt2").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt2"]);
        settext(uiitem.transform.Find("bt3").Find("Text").gameObject.GetComponent<Text>(), af["ui_itembt1"]);
        settext(uiitem.transform.Find("backbt").Find("Text").gameObject.GetComponent<Text>(), af["ui_back"]);
        uiitem.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(75, -165);//读档
        uiitem.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-210, -153);//相簿
        uiitem.transform.Find("bt3").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-495, -153);//道具
        Button mybt = uiitem.transform.Find("bt2").gameObject.GetComponent<Button>();
        mybt.onClick.RemoveAllListeners();
        mybt.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            StartCoroutine(showitem2());
        });
        mybt = uiitem.transform.Find("bt3").gameObject.GetComponent<Button>();
        mybt.onClick.RemoveAllListeners();
        mybt.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            StartCoroutine(showitem1());
        });
        mybt = uiitem.transform.Find("backbt").gameObject.GetComponent<Button>();
        mybt.onClick.RemoveAllListeners();
        mybt.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            disitem();
        });

        GameObject content = uiitem.transform.Find("Image/scrollrect/content").gameObject;
        //清理物件
        for (int i = 0; i < content.transform.childCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        //生成道具
        var count = strtonum(af["itemcount"]);
        for (int i = 1; i <= count; i++)
        {
            // An item gets a row only if its sf count is non-empty and above zero. Text3 then
            // shows the count, for example "X 2".
            if (sf["item3_" + i] != string.Empty && strtonum(sf["item3_" + i]) > 0)
            {
                GameObject F = Instantiate(myload("ui/ui_item_bt3", typeof(GameObject))) as GameObject;
                F.transform.SetParent(content.transform);
                F.name = "ui_itembt" + i;
                RectTransform trans = F.GetComponent<RectTransform>();
                trans.localScale = new Vector3(1, 1, 1);
                settext(F.transform.Find("Text0").gameObject.GetComponent<Text>(), af["item" + i]);
                settext(F.transform.Find("Text1").gameObject.GetComponent<Text>(), af["item" + i + "t"]);
                settext(F.transform.Find("Text3").gameObject.GetComponent<Text>(), "X " + sf["item3_" + i]);
                F.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/item" + i, typeof(Sprite));
                // The child Image starts hidden and is switched on by a click, to mark the item
                // being used.
                F.transform.Find("Image").gameObject.SetActive(false);
                Button F1 = F.GetComponent<Button>();

                //訂製過就可使用的道具清單
                switch (i)
                {
                    // Only items 4, 5, 6 and 12 get a click handler; every other item row is shown
                    // but disabled.
                    case 4:
                    case 5:
                    case 6:
                    case 12:
                        F1.interactable = true;
                        F1.onClick.RemoveAllListeners();
                        F1.onClick.AddListener(() =>
                        {
                            playse1("page", "0", false);
                            F1.gameObject.transform.Find("Image").gameObject.SetActive(true);
                            // The handler reads F.name rather than i because the for variable is
                            // one shared variable that every closure would see at its final value.
                            // Substring(9) strips the nine-character prefix ui_itembt, so
                            // "ui_itembt12" gives "12".
                            useitem(F.name.Substring(9));
                        });
                        break;
                    default:
                        F1.interactable = false;
                        break;
                }
            }
        }
        // Coins follow the same count test but are named ui_coinbt{i}, share the sprite ui/coin1
        // and are never clickable.
        count = strtonum(af["coincount"]);
        for (int i = 1; i <= count; i++)
        {
            if (sf["coin" + i] != string.Empty && strtonum(sf["coin" + i]) > 0)
            {
                GameObject F = Instantiate(myload("ui/ui_item_bt3", typeof(GameObject))) as GameObject;
                F.transform.SetParent(content.transform);
                F.name = "ui_coinbt" + i;
                RectTransform trans = F.GetComponent<RectTransform>();
                trans.localScale = new Vector3(1, 1, 1);
                settext(F.transform.Find("Text0").gameObject.GetComponent<Text>(), af["coin" + i]);
                settext(F.transform.Find("Text1").gameObject.GetComponent<Text>(), af["coin" + i + "t"]);
                settext(F.transform.Find("Text3").gameObject.GetComponent<Text>(), "X " + sf["coin" + i]);
                F.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/coin1", typeof(Sprite));
                F.GetComponent<Button>().interactable = false;
            }
        }
    }

    //道具
    void useitem(string num)
    {
        // The item number is kept in tf["tempitemnum"], because useitem1, useitem4 and the chooser
        // refresh read it later instead of taking a parameter.
        tf["tempitemnum"] = num;
        if (num == "4" || num == "5" || num == "6")
        {
            // Items 4 to 6 slide the item panel 2000 units left; disuseitem later slides it back
            // by +2000. A chooser panel is then built under myui.
            StartCoroutine(FadeMove(GameObject.Find("ui_item"), 0.5f, string.Empty, -2000, 0));
            GameObject clone = Instantiate(myload("ui/ui_choosefg", typeof(GameObject))) as GameObject;
            clone.transform.SetParent(myui.transform);
            Resources.UnloadUnusedAssets();
            RectTransform trans2 = clone.GetComponent<RectTransform>();
            trans2.localScale = new Vector3(1, 1, 1);
            trans2.localPosition = new Vector3(0, 0, 0);
            // Zero offsets stretch the chooser to fill its parent.
            trans2.offsetMin = new Vector2(0, 0);
            trans2.offsetMax = new Vector2(0, 0);
            // Instantiate adds "(Clone)" to the name. The exact name is set because showchoosefg
            // and later steps find the panel with GameObject.Find("ui_choosefg").
            clone.name = "ui_choosefg";
            // The chooser is filled before its fade-in starts, so it never shows empty.
            showchoosefg(num);
            StartCoroutine(FadeIn(clone, 0.3f, string.Empty, 0, 0, false));
        }
        if (num == "12")//刷新
        {
            GameObject uiitem = GameObject.Find("ui_item");
            // Item 12 first hides the marker the click turned on, then asks for confirmation,
            // passing "restart" as the step to run.
            uiitem.transform.Find("Image/scrollrect/content/ui_itembt" + num + "/Image").gameObject.SetActive(false);
            showchoose(af["ui_restart"], "restart", string.Empty, true);
        }
    }

    //刷新遊戲
    void restart()
    {
        // Posts to restart.php and names restart1 as the step that follows.
        StartCoroutine(getpost("restart.php", true, "restart1", "restart", "error_to_start", string.Empty, string.Empty, false));
    }

    void restart1()
    {
        allclear();
        recokeep();
    }

    //使用道具畫面
    void showchoosefg(string num)
    {
        GameObject ui_choosefg = GameObject.Find("ui_choosefg");
        // The particle effect p2 stays hidden until a character is picked in useitem1.
        ui_choosefg.transform.Find("p2").gameObject.SetActive(false);//先隱藏粒子(覺醒)
        // The prompt joins the useitem0 text, the item name, a new line, the held count and the
        // useitem1 text; a count of 3 shows "（X3）". This panel is rebuilt after each use, so the
        // count stays current.
        settext(ui_choosefg.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["useitem0"] + af["item" + num] + "\n（X" + sf["item3_" + num] + "）" + af["useitem1"]);
        settext(ui_choosefg.transform.Find("Image/Button/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
        Button F = ui_choosefg.transform.Find("Image/Button").GetComponent<Button>();
        F.interactable = true;
        F.onClick.RemoveAllListeners();
        F.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            disuseitem();
        });
        // Characters whose equit value is "2" have their button destroyed (once: a refresh of the
        // same panel finds it gone). The rest get a portrait, name, type and a handler that
        // applies the pending item.
        for (int i = 1; i <= _chanum; i++)
        {
            if (sf["cha" + i + "_equit"] == "2")
            {
                if (ui_choosefg.transform.Find("ui_mainbt" + i))
                {
                    Destroy(ui_choosefg.transform.Find("ui_mainbt" + i).gameObject);
                }
            }
            else
            {
                ui_choosefg.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<Image>().sprite = getchas("cha" + i);
                RectTransform rect1 = ui_choosefg.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<RectTransform>();
                // Portrait offset from the character's height value h: y = -(54 + 121 * ((-h -
                // 1.2) / 1.5)). For h = -2.7 this is -(54 + 121 * 1) = -175, and for h = -1.2 it
                // is -54.
                float y = -(54 + 121 * (((-strtonumf(sf["cha" + i + "_height"])) - 1.2f) / 1.5f));
                rect1.anchoredPosition = new Vector2(4, y);
                // SetNativeSize must come before the 1.3 scale, because it resets the image to the
                // sprite's pixel size.
                ui_choosefg.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<Image>().SetNativeSize();
                ui_choosefg.transform.Find("ui_mainbt" + i + "/mask/Image").GetComponent<RectTransform>().localScale = new Vector3(1.3f, 1.3f, 1);
                settext(ui_choosefg.transform.Find("ui_mainbt" + i + "/Text1").gameObject.GetComponent<Text>(), sf["cha" + i + "_name"]);
                settext(ui_choosefg.transform.Find("ui_mainbt" + i).Find("Text2").gameObject.GetComponent<Text>(), af["type" + sf["cha" + i + "_type"]]);
                F = ui_choosefg.transform.Find("ui_mainbt" + i).gameObject.GetComponent<Button>();
                F.interactable = true;
                F.onClick.RemoveAllListeners();
                string tempnum = "ui_mainbt" + i;//必须传路径给f
                F.onClick.AddListener(() =>
                {
                    playse1("page", "0", false);
                    // tempnum is declared inside the loop, so each closure keeps its own button
                    // name. Substring(9) strips "ui_mainbt", so "ui_mainbt3" gives "3".
                    useitem1(tempnum.Substring(9));
                });
            }
        }
    }

    //使用道具判断
    void useitem1(string fgnum)
    {
        // The checks run in order: the item is still held, the character's chara value is below
        // 10, then a limit for the specific item. The first failure shows its alert and stops.
        if (strtonum(sf["item3_" + tf["tempitemnum"]]) <= 0)
        {
            showalert(af["alert_noitem"], string.Empty, false, false);
            return;
        }
        if (strtonum(sf["cha" + fgnum + "_chara"]) >= 10)
        {
            showalert(af["alert_cantitem"], string.Empty, false, false);
            return;
        }
        if (tf["tempitemnum"] == "4")
        {
            // Item 4 maps height h to (h + 2.7) * 20 + 160, truncated by the int cast, and refuses
            // at 190 or more. The cutoff lies near h = -1.2, while h = -2.7 gives 160.
            int height = (int)((strtonumf(sf["cha" + fgnum + "_height"]) + 2.7f) * 20) + 160;
            if (height >= 190)
            {
                showalert(af["alert_cantitem4"], string.Empty, false, false);
                return;
            }
        }
        if (tf["tempitemnum"] == "5")
        {
            // Item 5 is refused when bval + 0.04 reaches 1.1: 1.07 fails and 1.05 passes. Item 6
            // mirrors this with bval - 0.04 at or below 0.6.
            float bval = strtonumf(sf["cha" + fgnum + "_bval"]) + 0.04f;
            if (bval >= 1.1f)
            {
                showalert(af["alert_cantitem5"], string.Empty, false, false);
                return;
            }
        }
        if (tf["tempitemnum"] == "6")
        {
            float bval = strtonumf(sf["cha" + fgnum + "_bval"]) - 0.04f;
            if (bval <= 0.6f)
            {
                showalert(af["alert_cantitem6"], string.Empty, false, false);
                return;
            }
        }
        GameObject p2 = GameObject.Find("ui_choosefg").transform.Find("p2").gameObject;
        p2.SetActive(true);//启用粒子(觉醒)

        var particleSystem = p2.GetComponent<ParticleSystem>();
        var mainModule = particleSystem.main;
        // The particles loop while the request is pending; useitem4 turns looping off for item 4.
        mainModule.loop = true;
        particleSystem.Play();
        tf["tempfgnum"] = fgnum;
        // The request body is built by hand with unquoted numbers, for example
        // {"fgnum":3,"itemnum":5}. tf["tempfgnum"] is kept because useitem5 reads it after the
        // post.
        tf["tempitem"] = "{\"fgnum\":" + tf["tempfgnum"] + ",\"itemnum\":" + tf["tempitemnum"] + "}";
        useitem3();
    }

    void useitem3()
    {
        // The payload is read from tf["tempitem"], and useitem3 itself is also named in the call,
        // so a repeated call sends the same body again.
        StartCoroutine(getpost("useitem.php", true, "useitem4", "useitem3", "error_to_start", string.Empty, tf["tempitem"], false));
    }

    void useitem4()
    {
        // Items 5 and 6 rebuild the character's image before the chooser is refreshed. Other items
        // stop the particle loop, play one last cycle and refresh at once.
        if (tf["tempitemnum"] == "5" || tf["tempitemnum"] == "6")
        {
            StartCoroutine(useitem5());
        }
        else
        {
            GameObject p2 = GameObject.Find("ui_choosefg").transform.Find("p2").gameObject;
            var particleSystem = p2.GetComponent<ParticleSystem>();
            var mainModule = particleSystem.main;
            mainModule.loop = false;
            particleSystem.Play();
            showchoosefg(tf["tempitemnum"]);//重新刷新fg选择
        }
    }
    IEnumerator useitem5()
    {
        // creatdone is cleared before creatcha starts, so a true left from an earlier build cannot
        // end the wait at once; the loop checks it once per frame.
        creatdone = false;
        StartCoroutine(creatcha("cha" + tf["tempfgnum"]));
        while (!creatdone)
        {
            yield return null;
        }
        showchoosefg(tf["tempitemnum"]);//重新刷新fg选择
    }

    private void disuseitem()
    {
        // Fades out the chooser and slides the item panel back. disuseitem1 then rebuilds the item
        // list so the new counts show.
        StartCoroutine(FadeOut(GameObject.Find("ui_choosefg"), 0.3f, string.Empty, 0, 0, true, null));
        StartCoroutine(FadeMove(GameObject.Find("ui_item"), 0.5f, "disuseitem1", 2000, 0));
    }

    void disuseitem1()
    {
        StartCoroutine(showitem3());
    }

    private void disitem()
    {
        // Fades out the item panel and names showmain as the step that follows.
        StartCoroutine(FadeOut(GameObject.Find("ui_item"), 0.3f, "showmain", 0, 0, true, null));
    }

    void showinfo()
    {
        mylog("showinfo");
        // Fades out the main and system panels, with an offset of 361 for the system panel, then
        // builds the info panel the same way useitem builds the chooser.
        StartCoroutine(FadeOut(GameObject.Find("ui_main"), 0.3f, string.Empty, 0, 0, true, null));
        StartCoroutine(FadeOut(GameObject.Find("ui_sys"), 0.3f, string.Empty, 361, 0, true, null));
        GameObject clone = Instantiate(myload("ui/ui_info", typeof(GameObject))) as GameObject;
        clone.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform trans2 = clone.GetComponent<RectTransform>();
        trans2.localScale = new Vector3(1, 1, 1);
        trans2.localPosition = new Vector3(0, 0, 0);
        trans2.offsetMin = new Vector2(0, 0);
        trans2.offsetMax = new Vector2(0, 0);
        clone.name = "ui_info";
        showinfo1();
        StartCoroutine(FadeIn(clone, 0.3f, string.Empty, 0, 0, false));
    }

    void showinfo1()
    {
        mylog("showinfo1");
        GameObject ui_info = GameObject.Find("ui_info");
        // As in the item lists, bt1 gets only a label and a position; backbt and bt2 get handlers.
        ui_info.transform.Find("Image1").gameObject.SetActive(false);
        settext(ui_info.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["ui_infobt1"]);
        settext(ui_info.transform.Find("bt2/Text").gameObject.GetComponent<Text>(), af["ui_infobt2"]);
        settext(ui_info.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
        ui_info.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-495, -165);
        ui_info.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-210, -153);
        Button F = ui_info.transform.Find("backbt").gameObject.GetComponent<Button>();
        F.onClick.RemoveAllListeners();
        F.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            disinfo();
        });
        F = ui_info.transform.Find("bt2").gameObject.GetComponent<Button>();
        F.onClick.RemoveAllListeners();
        F.onClick.AddListener(() =>
        {
            playse1("page", "0", false);
            showinfo2();
        });
        //清理物件
        GameObject content = ui_info.transform.Find("Image/scrollrect/content").gameObject;
        for (int i = 0; i < content.transform.childCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        //生成资讯
        for (int i = 0; sf["info" + i] != string.Empty; i++)
        {
            string infotext = reinfo(sf["info" + i]);
            GameObject F1 = Instantiate(myload("ui/ui_info_bt2", typeof(GameObject))) as GameObject;
            F1.transform.SetParent(content.transform);
            F1.name = "ui_infobt" + i;
            RectTransform trans = F1.GetComponent<RectTransform>();
            trans.localScale = new Vector3(1, 1, 1);
            string num = rechanum(i);
            // The row height assumes about 24 characters per line plus one spare line. 50
            // characters give 50 / 24 + 1 = 3 lines, so (3 + 1) * 60 + 10 = 250.
            int height = infotext.Length / 24 + 1;
            height = (height + 1) * 60 + 10;
            settext(F1.transform.Find("Text").gameObject.GetComponent<Text>(), infotext);
            trans.sizeDelta = new Vector2(trans.sizeDelta.x, height);
        }
    }

    /// <summary>
    /// The string codes "1", "2" and "6" are matched first. 7 to 15 map to game1 rank indexes 0 to
    /// 8, and 16 to 24 to game2 indexes 0 to 8. Any other code reads af["infoc" + code].
    /// </summary>
    string reinfo(string num)
    {
        if (num == "1")
        {
            return af["infoc1"] + af["tag" + sf["examiner"]] + af["infoc1_0"];//考官信息
        }
        else if (num == "2")
        {
            return af["infoc2"] + af["eventcha" + sf["eventcha"]] + af["infoc2_0"] + af["game1rank" + sf["eventcharank"]] + af["infoc2_1"];//本週特色
        }
        else if (num == "6")
        {
            return af["infoc6"] + af["game1rank" + sf["recommend1"]] + af["infoc6_0"] + af["game1rank" + sf["recommend2"]]
                + af["infoc6_0"] + af["game1rank" + sf["recommend3"]] + af["infoc6_1"];//推薦名次
        }
        else if (strtonum(num) >= 7 && strtonum(num) <= 15)//有公告的流行數值資訊
        {
            int gamenum1 = strtonum(num) - 7;
            // For code "9", gamenum1 is 2, so the text is af["game1rank2"] + af["infoc7"] +
            // af["pregame1c" + af["game1rank2like"]]. The like key is read from af, not sf.
            return af["game1rank" + gamenum1] + af["infoc7"] + af["pregame1c" + af["game1rank" + gamenum1 + "like"]];
        }
        else if (strtonum(num) >= 16 && strtonum(num) <= 24)//有公告的流行數值資訊
        {
            int gamenum2 = strtonum(num) - 16;
            return af["game2rank" + gamenum2] + af["infoc8"] + af["pregame2c" + af["game2rank" + gamenum2 + "like"]];
        }
        else if (num == "25")
        {
            return af["infoc9"] + af["eventcha" + sf["eventcha"]] + af["infoc9_0"];
        }
        else
        {
            return af["infoc" + num];
        }
    }
}
