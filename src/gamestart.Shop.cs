/*
 * Builds the shop and the two-column room menu buttons, and handles purchases of books, items and
 * costlist entries. gopoetshop closes the room menu, gopoetshop1 instantiates the ui_shop and
 * ui_shopsys panels, and showshop1 wires their buttons. showshopo waits on creatdone, which
 * showshop1_1 sets once the book list is built, and then fades both panels in. showshop1_1 and
 * showshop1_2 rebuild the same scroll content as two tabs, and each points bt2 at the other. A
 * purchase keeps the chosen row's name in tf["tempitem"] through a local check, a server request
 * via getpost and a success handler that updates that row, while costlist entries on Android and
 * iOS take platform purchase paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public partial class gamestart : MonoBehaviour
{
    /// <summary>
    /// Adds a ui_sys_bt button under clone in the left column at a fixed x of -208, each row j
    /// sitting 150 units lower, so j = 0 lands at y -220 and j = 2 at y -520. A click plays the
    /// page sound and then calls the method named func through Unity's SendMessage, so func must
    /// match a method on a component of this GameObject.
    /// </summary>
    void addsysbt(GameObject clone, int j, string text, string func)
    {
        GameObject clone1 = Instantiate(myload("ui/ui_sys_bt", typeof(GameObject))) as GameObject;
        clone1.transform.SetParent(clone.transform);
        RectTransform clonert1 = clone1.GetComponent<RectTransform>();
        clonert1.localScale = new Vector3(1, 1, 1);
        clonert1.anchoredPosition = new Vector2(-208f, -220f - 150f * j);
        clone1.name = "Button" + j;
        settext(clone1.transform.Find("Text").gameObject.GetComponent<Text>(), text);
        Button myButton = clone1.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            SendMessage(func);
        });
    }
    /// <summary>
    /// Right-column twin of addsysbt using the ui_sys_bt1 prefab at x 208 with the same row
    /// spacing; both name their buttons "Button" + j, so a left and a right button in the same row
    /// share a name under the same parent.
    /// </summary>
    void addsysbt1(GameObject clone, int j, string text, string func)
    {
        GameObject clone1 = Instantiate(myload("ui/ui_sys_bt1", typeof(GameObject))) as GameObject;
        clone1.transform.SetParent(clone.transform);
        RectTransform clonert1 = clone1.GetComponent<RectTransform>();
        clonert1.localScale = new Vector3(1, 1, 1);
        clonert1.anchoredPosition = new Vector2(208f, -220f - 150f * j);
        clone1.name = "Button" + j;
        settext(clone1.transform.Find("Text").gameObject.GetComponent<Text>(), text);
        Button myButton = clone1.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            SendMessage(func);
        });
    }
    /// <summary>
    /// True only when sf["time"] is "2" and sf["money"] is at least af["game1cost0"], both through
    /// strtonum; money "120" against cost "100" gives true, money "80" gives false.
    /// </summary>
    bool checkcangame1()
    {
        if (sf["time"] == "2")
        {
            int money = strtonum(sf["money"]);
            int cost = strtonum(af["game1cost0"]);
            if (money >= cost)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Same money test against af["game2cost0"], but the time gate also opens at time "3" when the
    /// flag for the current tf["tempnum"] is "2"; with tempnum "4" the key read is
    /// cha4_game2rank3e1.
    /// </summary>
    bool checkcangame2()
    {
        if (sf["time"] == "2" || (sf["cha" + tf["tempnum"] + "_game2rank3e1"] == "2" && sf["time"] == "3"))
        {
            int money = strtonum(sf["money"]);
            int cost = strtonum(af["game2cost0"]);
            if (money >= cost)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Clears onmomo and fades out both room menu panels with opposite horizontal offsets; only the
    /// ui_sys fade receives func, so a follow-up method named there is tied to that panel's fade.
    /// </summary>
    void disroomsys(string func = "")
    {
        onmomo = false;
        StartCoroutine(FadeOut(GameObject.Find("ui_sys"), .3f, func, 361f, 0f, true));
        StartCoroutine(FadeOut(GameObject.Find("ui_sys1"), .3f, string.Empty, -361f, 0f, true));
    }
    void gopoettalk()
    {
        // The request starts first, then the room menu and top bar are closed while it runs.
        gopoettalk0();
        disroomsys();
        distop();
    }
    void gopoettalk0()
    {
        // Hands getpost gopoettalk1 as the success method and this method's own name, gopoettalk0,
        // alongside error_to_start.
        StartCoroutine(getpost("gopoettalk.php", true, "gopoettalk1", "gopoettalk0", "error_to_start"));
    }
    void gopoettalk1()
    {
        readevent1();
    }
    void gopoetshop()
    {
        // gopoetshop1 is passed by name so the shop is built with the ui_sys fade-out instead of
        // at once.
        disroomsys("gopoetshop1");
    }
    void gopoetshop1()
    {
        GameObject clone = Instantiate(myload("ui/ui_shop", typeof(GameObject))) as GameObject;
        clone.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform clonert = clone.GetComponent<RectTransform>();
        clonert.localScale = new Vector3(1, 1, 1);
        // Zero offsets stretch each panel to its parent; localPosition then shifts ui_shop to x
        // -258 and ui_shopsys to x 420.
        clonert.offsetMin = new Vector2(0f, 0f);
        clonert.offsetMax = new Vector2(0f, 0f);
        clonert.localPosition = new Vector3(-258f, 0f, 0f);
        clone.name = "ui_shop";
        GameObject clone1 = Instantiate(myload("ui/ui_shopsys", typeof(GameObject))) as GameObject;
        clone1.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        clonert = clone1.GetComponent<RectTransform>();
        clonert.localScale = new Vector3(1, 1, 1);
        clonert.offsetMin = new Vector2(0f, 0f);
        clonert.offsetMax = new Vector2(0f, 0f);
        clonert.localPosition = new Vector3(420f, 0f, 0f);
        clone1.name = "ui_shopsys";
        // creatdone must be false before showshop1 starts the book list, otherwise showshopo would
        // fade the panels in before the rows exist.
        creatdone = false;
        showshop1();
        StartCoroutine(showshopo());
    }
    /// <summary>
    /// Polls once per frame until creatdone is set, then calls movefg with a dictionary holding the
    /// pos and tar entries and fades both shop panels in over 0.3 seconds.
    /// </summary>
    IEnumerator showshopo()
    {
        while (!creatdone)
        {
            yield return null;
        }
        Dictionary<string, string> elm = new Dictionary<string, string>();
        elm["pos"] = "c";
        elm["tar"] = "4.9";
        StartCoroutine(movefg(elm));
        StartCoroutine(FadeIn(GameObject.Find("ui_shop"), .3f, string.Empty, 0f, 0f, false));
        StartCoroutine(FadeIn(GameObject.Find("ui_shopsys"), .3f, string.Empty, -420f, 0f, false));
    }
    /// <summary>
    /// Labels and places the three ui_shopsys buttons and wires bt2 to showshop2 and bt3 to
    /// showshop3; bt1 gets only its label here. The back button on ui_shop calls disshop, bt2 on
    /// ui_shop is reactivated, and showshop1_1 opens the book tab.
    /// </summary>
    void showshop1()
    {
        GameObject clone = GameObject.Find("ui_shopsys");
        settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["ui_shopbt1"]);
        settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(), af["ui_shopbt2"]);
        settext(clone.transform.Find("bt3/Text").gameObject.GetComponent<Text>(), af["ui_shopbt3"]);
        clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-202f, -244f);
        clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-147f, -424f);
        clone.transform.Find("bt3").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-147f, -604f);
        Button myButton = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            showshop2();
        });
        myButton = clone.transform.Find("bt3").gameObject.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            showshop3();
        });
        clone = GameObject.Find("ui_shop");
        settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
        myButton = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            disshop();
        });
        clone.transform.Find("bt2").gameObject.SetActive(true);
        StartCoroutine(showshop1_1());
    }
    /// <summary>
    /// Book tab: bt1 carries the af["ui_itembt2"] label at x 441 and bt2 the af["ui_itembt3"] label
    /// at x 726, and bt2 starts showshop1_2, which swaps labels and positions, so bt2 always leads
    /// to the other tab.
    /// </summary>
    IEnumerator showshop1_1()
    {
        GameObject clone = GameObject.Find("ui_shop");
        settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["ui_itembt2"]);
        settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(), af["ui_itembt3"]);
        clone.transform.Find("bt3").gameObject.SetActive(false);
        clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(441f, -165f);
        clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(726f, -153f);
        Button myButton = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            StartCoroutine(showshop1_2());
        });
        GameObject clone1 = clone.transform.Find("Image/scrollrect/content").gameObject;
        // Destroy takes effect only at the end of the frame, so childCount stays fixed and this
        // forward loop reaches every old row.
        for (int j = 0; j < clone1.transform.childCount; j++)
        {
            Destroy(clone1.transform.GetChild(j).gameObject);
        }
        // Unity allows one layout group per GameObject and the grid is only removed at the end of
        // the frame, so the coroutine waits one frame before adding the vertical layout group.
        if (clone1.GetComponent<GridLayoutGroup>())
        {
            Destroy(clone1.GetComponent<GridLayoutGroup>());
            yield return null;
        }
        // The vertical layout sets each row's width but leaves its own height, with 10 units
        // between rows.
        if (!clone1.GetComponent<VerticalLayoutGroup>())
        {
            VerticalLayoutGroup myc = clone1.AddComponent<VerticalLayoutGroup>();
            myc.childAlignment = TextAnchor.UpperCenter;
            myc.childControlWidth = true;
            myc.childControlHeight = false;
            myc.spacing = 10;
        }
        // Lists books 1 to af["bookcount"] and skips any whose sf["item2_" + j] is "1"; with
        // bookcount "3" and item2_2 set to "1", only rows 1 and 3 appear. Every book shows the
        // shared price af["bookc"] and hides the count text.
        int all = strtonum(af["bookcount"]);
        for (int j = 1; j <= all; j++)
        {
            if (sf["item2_" + j] != "1")
            {
                GameObject clone3 = Instantiate(myload("ui/ui_shop_bt", typeof(GameObject))) as GameObject;
                clone3.transform.SetParent(clone1.transform);
                clone3.name = "ui_itembt" + j;
                RectTransform clonert3 = clone3.GetComponent<RectTransform>();
                clonert3.localScale = new Vector3(1, 1, 1);
                settext(clone3.transform.Find("Text0").gameObject.GetComponent<Text>(), af["book" + j]);
                settext(clone3.transform.Find("Text1").gameObject.GetComponent<Text>(), af["book" + j + "t"]);
                settext(clone3.transform.Find("Text2").gameObject.GetComponent<Text>(), af["bookc"]);
                clone3.transform.Find("Text3").gameObject.SetActive(false);
                clone3.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = myload("ui/book1", typeof(Sprite)) as Sprite;
                clone3.transform.Find("Image0").gameObject.GetComponent<Image>().sprite = myload("ui/icon1", typeof(Sprite)) as Sprite;
                myButton = clone3.gameObject.GetComponent<Button>();
                myButton.onClick.RemoveAllListeners();
                myButton.onClick.AddListener(delegate ()
                {
                    playse1("page", "0", false);
                    // "ui_itembt" is nine characters long, so Substring(9) recovers the number:
                    // ui_itembt13 gives "13".
                    buybook(clone3.name.Substring(9));
                });
            }
        }
        // Set only after every row exists; showshopo is waiting on this flag.
        creatdone = true;
    }
    /// <summary>
    /// Checks money against af["bookc"] and stops with the nomoney alert when short. Otherwise it
    /// shows the row's Image child, keeps the book number in tf["tempitem"] and sends the request
    /// through buybook1.
    /// </summary>
    void buybook(string num)
    {
        int money = strtonum(sf["money"]);
        int cost = strtonum(af["bookc"]);
        if (money < cost)
        {
            showalert(af["nomoney"], string.Empty, false, false);
            return;
        }
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt" + num + "/Image").gameObject.SetActive(true);
        tf["tempitem"] = num;
        buybook1();
    }
    void buybook1()
    {
        // The book number travels as the last argument; buybook2 is named as the success step and
        // buybook1 is passed by its own name as well.
        StartCoroutine(getpost("buybook.php", true, "buybook2", "buybook1", "error_to_start", string.Empty, tf["tempitem"]));
    }
    /// <summary>
    /// Updates the money display and fades out the bought row, found again through tf["tempitem"],
    /// so that key must not change while the request is pending.
    /// </summary>
    void buybook2()
    {
        changemoney();
        StartCoroutine(FadeOut(GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt" + tf["tempitem"]).gameObject, .3f, string.Empty, 0f, 0f, true));
    }
    /// <summary>
    /// Item tab: same reset of the scroll content as showshop1_1, then lists items and after them
    /// the costlist entries.
    /// </summary>
    IEnumerator showshop1_2()
    {
        GameObject clone = GameObject.Find("ui_shop");
        settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["ui_itembt3"]);
        settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(), af["ui_itembt2"]);
        clone.transform.Find("bt3").gameObject.SetActive(false);
        clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(726f, -165f);
        clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(441f, -153f);
        Button myButton = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
        myButton.onClick.RemoveAllListeners();
        myButton.onClick.AddListener(delegate ()
        {
            playse1("page", "0", false);
            StartCoroutine(showshop1_1());
        });
        GameObject clone1 = clone.transform.Find("Image/scrollrect/content").gameObject;
        for (int j = 0; j < clone1.transform.childCount; j++)
        {
            Destroy(clone1.transform.GetChild(j).gameObject);
        }
        if (clone1.GetComponent<GridLayoutGroup>())
        {
            Destroy(clone1.GetComponent<GridLayoutGroup>());
            yield return null;
        }
        if (!clone1.GetComponent<VerticalLayoutGroup>())
        {
            VerticalLayoutGroup myc = clone1.AddComponent<VerticalLayoutGroup>();
            myc.childAlignment = TextAnchor.UpperCenter;
            myc.childControlWidth = true;
            myc.childControlHeight = false;
            myc.spacing = 10;
        }
        // Display order of items, with 13 placed between 8 and 9. Each number j names the row
        // ui_itembt + j and selects af["item" + j], its description, its price and the sprite
        // ui/item + j.
        int[] in1 = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 13, 9, 10, 11, 12 };
        for (int i = 0; i < in1.Length; i++)
        {
            int j = in1[i];
            GameObject clone3 = Instantiate(myload("ui/ui_shop_bt", typeof(GameObject))) as GameObject;
            clone3.transform.SetParent(clone1.transform);
            clone3.name = "ui_itembt" + j;
            RectTransform clonert3 = clone3.GetComponent<RectTransform>();
            clonert3.localScale = new Vector3(1, 1, 1);
            settext(clone3.transform.Find("Text0").gameObject.GetComponent<Text>(), af["item" + j]);
            settext(clone3.transform.Find("Text1").gameObject.GetComponent<Text>(), af["item" + j + "t"]);
            settext(clone3.transform.Find("Text2").gameObject.GetComponent<Text>(), af["item" + j + "c"]);
            // Items 7, 8 and 13 hide the owned count; the rest show "X" plus sf["item3_" + j], or
            // X0 when that entry is empty.
            switch (j)
            {
                case 7:
                case 8:
                case 13:
                    clone3.transform.Find("Text3").gameObject.SetActive(false);
                    break;
                default:
                    {
                        string num = "0";
                        if (sf["item3_" + j] != string.Empty)
                        {
                            num = sf["item3_" + j];
                        }
                        settext(clone3.transform.Find("Text3").gameObject.GetComponent<Text>(), "X" + num);
                        break;
                    }
            }
            clone3.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = myload("ui/item" + j, typeof(Sprite)) as Sprite;
            clone3.transform.Find("Image0").gameObject.GetComponent<Image>().sprite = myload("ui/icon2", typeof(Sprite)) as Sprite;
            myButton = clone3.gameObject.GetComponent<Button>();
            myButton.onClick.RemoveAllListeners();
            myButton.onClick.AddListener(delegate ()
            {
                playse1("page", "0", false);
                buyitem(clone3.name.Substring(9));
            });
        }
        // Each comma-separated costlist entry becomes a row named by the entry itself rather than
        // ui_itembt, which is why buycost receives the raw name. The sprite comes from the
        // position i, so reordering costlist changes which ui/cost image a row shows. An empty
        // costlist still yields one empty-named entry.
        string[] tt0 = Regex.Split(af["costlist"], ",", RegexOptions.IgnoreCase);
        for (int i = 0; i < tt0.Length; i++)
        {
            GameObject clone3 = Instantiate(myload("ui/ui_shop_bt", typeof(GameObject))) as GameObject;
            clone3.transform.SetParent(clone1.transform);
            clone3.name = tt0[i];
            RectTransform clonert3 = clone3.GetComponent<RectTransform>();
            clonert3.localScale = new Vector3(1, 1, 1);
            settext(clone3.transform.Find("Text0").gameObject.GetComponent<Text>(), af[tt0[i]]);
            settext(clone3.transform.Find("Text1").gameObject.GetComponent<Text>(), af[tt0[i]+"t"]);

            // On Android the price label comes from af by entry name plus c; elsewhere it is read
            // from tf under the af["costname"] prefix, entry name and c.
            if (Application.platform == RuntimePlatform.Android)
            {
                settext(clone3.transform.Find("Text2").gameObject.GetComponent<Text>(), af[tt0[i] + "c"]);
            }
            else
            {
                settext(clone3.transform.Find("Text2").gameObject.GetComponent<Text>(), tf[af["costname"] + tt0[i] + "c"]);
            }
            clone3.transform.Find("Text3").gameObject.SetActive(false);

            clone3.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = myload("ui/cost" + i, typeof(Sprite)) as Sprite;
            clone3.transform.Find("Image0").gameObject.SetActive(false);
            myButton = clone3.gameObject.GetComponent<Button>();
            myButton.onClick.RemoveAllListeners();
            myButton.onClick.AddListener(delegate ()
            {
                playse1("page", "0", false);
                buycost(clone3.name);
            });
        }
    }
    /// <summary>
    /// Builds a confirmation from three af fragments around the price and the item name, such as
    /// ui_buyitem0 + 30 + ui_buyitem1 + name + ui_buyitem2 for a price of 30, and asks through
    /// showchoose with buyitem01 as the confirm step. The item number waits in tf["tempitem"].
    /// </summary>
    void buyitem(string num)
    {
        int costnum = strtonum(af["item" + num + "c"]);
        tf["tempitem"] = num;
        string text3 = af["ui_buyitem0"] + costnum + af["ui_buyitem1"] + af["item" + num] + af["ui_buyitem2"];
        showchoose(text3, "buyitem01", string.Empty, true);
    }
    /// <summary>
    /// Re-reads the price after confirmation and compares it with sf["fish"], showing the nofish
    /// alert when short; otherwise it shows the row's Image child and starts the request.
    /// </summary>
    void buyitem01()
    {
        string num = tf["tempitem"];
        int myfish = strtonum(sf["fish"]);
        int cost = strtonum(af["item" + num + "c"]);
        if (myfish < cost)
        {
            showalert(af["nofish"], string.Empty, false, false);
            return;
        }
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt" + num + "/Image").gameObject.SetActive(true);
        buyitem1();
    }
    void buyitem1()
    {
        // Same getpost pattern as buybook1, with buyitemc as the success step.
        StartCoroutine(getpost("buyitem.php", true, "buyitemc", "buyitem1", "error_to_start", string.Empty, tf["tempitem"]));
    }
    /// <summary>
    /// Refreshes fish and money, rewrites the row's count from sf["item3_" + tempitem] and hides
    /// the Image child shown in buyitem01.
    /// </summary>
    void buyitemc()
    {
        StartCoroutine(changefish());
        changemoney();
        settext(GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt" + tf["tempitem"] + "/Text3").gameObject.GetComponent<Text>(), "X" + sf["item3_" + tf["tempitem"]]);
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt" + tf["tempitem"] + "/Image").gameObject.SetActive(false);
    }
    /// <summary>
    /// Keeps the raw entry in tf["tempitem"] and shows its Image child, then prefixes num with
    /// af["costname"]; the closures below capture this prefixed name.
    /// </summary>
    void buycost(string num)
    {
        tf["tempitem"] = num;
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/" + num + "/Image").gameObject.SetActive(true);
        num = af["costname"] + num;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Removes any earlier ui_androidbuy panel so only one exists under myui.
            Destroy(GameObject.Find("ui_androidbuy"));
            GameObject clone = Instantiate(myload("ui/ui_androidbuy", typeof(GameObject))) as GameObject;
            clone.transform.SetParent(myui.transform);
            clone.name = "ui_androidbuy";
            RectTransform clonert = clone.GetComponent<RectTransform>();
            clonert.localScale = new Vector3(1, 1, 1);
            clonert.offsetMax = new Vector2(0f, 0f);
            clonert.offsetMin = new Vector2(0f, 0f);
            settext(clone.transform.Find("Button0/Text").gameObject.GetComponent<Text>(), af["ui_androidbuy0"]);
            settext(clone.transform.Find("Button1/Text").gameObject.GetComponent<Text>(), af["ui_androidbuy1"]);
            settext(clone.transform.Find("Button2/Text").gameObject.GetComponent<Text>(), af["ui_androidbuy2"]);
            // The panel itself is a button, and clicking it fades the panel out without buying.
            Button myButton = clone.GetComponent<Button>();
            myButton.onClick.RemoveAllListeners();
            myButton.onClick.AddListener(delegate ()
            {
                playse1("page", "0", false);
                StartCoroutine(FadeOut(clone, .3f, string.Empty, 0f, 0f, true));
            });
            // Each option is wired only when its af["b_androidbuyN"] flag is "2"; otherwise that
            // button is destroyed. Option 0 passes the name to mybuy.BuyConsumable on the root
            // object and starts a 10-second wait that calls diswaiticon.
            if (af["b_androidbuy0"] == "2")
            {
                myButton = clone.transform.Find("Button0").gameObject.GetComponent<Button>();
                myButton.onClick.RemoveAllListeners();
                myButton.onClick.AddListener(delegate ()
                {
                    playse1("page", "0", false);
                    StartCoroutine(FadeOut(clone, .3f, string.Empty, 0f, 0f, true));
                    showwaiticon();
                    StartCoroutine(waittime0(10f, "diswaiticon"));
                    GameObject.Find("root").GetComponent<mybuy>().BuyConsumable(num);
                });
            }
            else
            {
                Destroy(clone.transform.Find("Button0").gameObject);
            }
            if (af["b_androidbuy1"] == "2")
            {
                // Option 1 passes the same prefixed name to getandroidbuy1.
                myButton = clone.transform.Find("Button1").gameObject.GetComponent<Button>();
                myButton.onClick.RemoveAllListeners();
                myButton.onClick.AddListener(delegate ()
                {
                    playse1("page", "0", false);
                    StartCoroutine(FadeOut(clone, .3f, string.Empty, 0f, 0f, true));
                    showwaiticon();
                    StartCoroutine(getandroidbuy1(num));
                });
            }
            else
            {
                Destroy(clone.transform.Find("Button1").gameObject);
            }
            if (af["b_androidbuy2"] == "2")
            {
                // Option 2 fetches order data from the server in getandroidbuy2.
                myButton = clone.transform.Find("Button2").gameObject.GetComponent<Button>();
                myButton.onClick.RemoveAllListeners();
                myButton.onClick.AddListener(delegate ()
                {     
                    playse1("page", "0", false);
                    StartCoroutine(FadeOut(clone, .3f, string.Empty, 0f, 0f, true));
                    showwaiticon();
                    StartCoroutine(getandroidbuy2(num));
                });
            }
            else
            {
                Destroy(clone.transform.Find("Button2").gameObject);
            }
            StartCoroutine(FadeIn(clone, .3f, string.Empty, 0f, 0f, false));
        }

        // On iOS no panel is shown: the name goes straight to mybuy.BuyConsumable with the same
        // 10-second wait.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            showwaiticon();
            StartCoroutine(waittime0(10f, "diswaiticon"));
            GameObject.Find("root").GetComponent<mybuy>().BuyConsumable(num);
        }
    }
    /// <summary>
    /// Does nothing when checknet fails. Otherwise it waits until ongetpost is clear, since other
    /// requests share that flag, then sets it, posts the account fields, version, language, a
    /// platform tag of pc, android or ios, postid -1 and the prefixed name, and clears the flag
    /// once the reply arrives.
    /// </summary>
    IEnumerator getandroidbuy2(string num)
    {
        if (checknet())
        {
            while (ongetpost)
            {
                yield return null;
            }
            ongetpost = true;
            WWWForm f1 = new WWWForm();
            f1.AddField("uuid", _uuid);
            f1.AddField("username", _username);
            f1.AddField("pw", _pw);
            f1.AddField("version", Application.version);
            f1.AddField("la", mylanguage);
            string plan = "pc";
            if (Application.platform == RuntimePlatform.Android)
            {
                plan = "android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                plan = "ios";
            }
            f1.AddField("plan", plan);
            f1.AddField("postid", -1);
            f1.AddField("data", num);
            string url = "https://shop.example/alint2/orderinfo.php";
            WWW w = new WWW(url, f1);
            yield return w;
            ongetpost = false;
            mylog(w.text);
            string orderInfo = w.text;
            w.Dispose();
            // tf["androidbuy2"] is emptied first so a failed request leaves no earlier order
            // behind. A non-empty reply goes with the current Unity activity to an Android-side
            // object; after 3 seconds the wait icon is removed and showchoose offers
            // androidbuy2check, while an empty reply shows alert_androidbuy2w1.
            tf["androidbuy2"] = string.Empty;
            if (orderInfo != string.Empty)
            {
                tf["androidbuy2"] = orderInfo;
                AndroidJavaClass ja = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = ja.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject joo = new AndroidJavaObject("com.meldevik.mm.Alipayact");
                mylog("支付宝5a call payuniv2 start");
                joo.Call("payuniv2", orderInfo, jo);
                mylog("支付宝6a call payuniv2 end");
                yield return new WaitForSeconds(3f);
                diswaiticon();
                showchoose(af["ui_androidbuy2check"], "androidbuy2check", string.Empty, true);
            }
            else
            {
                diswaiticon();
                showalert(af["alert_androidbuy2w1"], string.Empty, false, false);
            }
        }
    }
    /// <summary>
    /// Shows the ui_androidbuy2check1 alert and at once starts the androidbuy2check1 coroutine.
    /// </summary>
    void androidbuy2check()
    {
        showalert(af["ui_androidbuy2check1"], string.Empty, false, false);
        StartCoroutine(androidbuy2check1());
    }

}
