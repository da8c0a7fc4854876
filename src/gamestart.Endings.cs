/*
 * Runs the end-of-game sequence and a touch-event router. showendrank lists the characters by
 * their ending and grants trophies, and its click leads to disendrank, which starts the
 * sf["event_end1"] script. showendcha lets the player pick one of the characters named in
 * sf["event_love"]. endcha then jumps into the love script and stores the pick in tf["tempnum"]
 * and tf["tempitem0"], which endcha01 posts and endcha2 reads. The chain endcha1 → endcha2 →
 * endcha3 ends in the showsettle coroutine, which pays each character's earnings into sf["money"]
 * and then starts the sf["event_end2"] script.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public partial class gamestart : MonoBehaviour
{

    public static List<string> myarr = new List<string>();
    public static List<string> macroarr = new List<string>();
    public static List<string> callstorage = new List<string>();
    public static string nowfile = string.Empty;
    public static string nowmacro = string.Empty;
    public static string mytag = string.Empty;
    public static int spritenum = 0;
    public static bool waitclick = false;
    public static string mylanguage = "CHZ/";

    public static mydic sf = new mydic();
    public static mydic f = new mydic();
    public static mydic tf = new mydic();
    public static mydic af = new mydic();
    public static Dictionary<string, Dictionary<string, string>> mp = new Dictionary<string, Dictionary<string, string>>();
    private static string[] rooturls = new string[] { "https://mmmtk.example/160/", "https://mmm.example/mms/160/", "https://mmm2.example/mms/160/" };

    private void showendrank()
    {

        // The panel starts 1300 units below its place, and the FadeMove at the end of the method
        // is given 1300 on y to bring it up.
        GameObject endrank = (GameObject)Instantiate(myload("ui/ui_endrank", typeof(GameObject)));
        endrank.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform endrank1 = endrank.GetComponent<RectTransform>();
        endrank1.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        endrank1.localPosition = new Vector3(0.0f, -1300.0f, 0.0f);
        endrank.name = "ui_endrank";

        settext(endrank.transform.Find("Text1").gameObject.GetComponent<Text>(), af["ui_endrank1"]);
        settext(endrank.transform.Find("Text2").gameObject.GetComponent<Text>(), af["ui_endrank2"]);
        settext(endrank.transform.Find("Text3").gameObject.GetComponent<Text>(), af["ui_endrank3"]);

        // Holds the local positions of the placeholder images so the name labels in the second
        // loop can take their places.
        List<Vector2> slotpos = new List<Vector2>();
        for (int i = 1; i <= _chanum; i++)
        {
            // Only endings 1, 2 and 3 have a row on this panel, so characters with any other end
            // value get no slot and no label.
            if (sf["cha" + i + "_end"] == "1" || sf["cha" + i + "_end"] == "2" || sf["cha" + i + "_end"] == "3")
            {
                if (sf["cha" + i + "_end"] == string.Empty)
                {
                    sf["cha" + i + "_end"] = "0";
                }
                // The row is Text1, Text2 or Text3, chosen by the ending, and the image inside it
                // is chosen by sf["chaN_endr"]. For example, end "2" with endr "3" takes
                // Text2/Image3.
                Transform textrow = endrank.transform.Find("Text" + sf["cha" + i + "_end"]);
                string oimage = "Image" + sf["cha" + i + "_endr"];
                Transform placeholder = textrow.Find(oimage);
                slotpos.Add(placeholder.gameObject.GetComponent<RectTransform>().localPosition);
                // The placeholder is destroyed once its position is saved, so only the name label
                // remains visible in that spot.
                Destroy(placeholder.gameObject);
            }

        }



        // This loop uses the same filter and order as the first loop, so each label takes the
        // oldest saved position from the front of slotpos. The counts match, and slotpos never
        // runs out.
        for (int i = 1; i <= _chanum; i++)
        {
            if (sf["cha" + i + "_end"] == "1" || sf["cha" + i + "_end"] == "2" || sf["cha" + i + "_end"] == "3")
            {
                Transform textrow = endrank.transform.Find("Text" + sf["cha" + i + "_end"]);
                GameObject newt = (GameObject)Instantiate(myload("ui/ui_endrankt", typeof(GameObject)));
                newt.transform.SetParent(textrow);
                newt.name = "ui_text" + i;
                settext(newt.GetComponent<Text>(), sf["cha" + i + "_name"]);
                endrank1 = newt.GetComponent<RectTransform>();
                endrank1.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                endrank1.localPosition = slotpos[0];
                slotpos.RemoveAt(0);
            }

            // Each character with ending 1, 2 or 3 grants trophy 32, 33 or 34, once per character,
            // on every showing of the panel.
            if (sf["cha" + i + "_end"] == "1")
            {
                gettro("32");
            }
            if (sf["cha" + i + "_end"] == "2")
            {
                gettro("33");
            }
            if (sf["cha" + i + "_end"] == "3")
            {
                gettro("34");
            }

        }



        Button bt = endrank.gameObject.GetComponent<Button>();
        bt.onClick.RemoveAllListeners();
        // The panel is found again by name inside the click handler, and once the slide-out
        // finishes FadeMove is given "disendrank" to call.
        bt.onClick.AddListener(() =>
        {
            playse1("opse", "0");
            StartCoroutine(FadeMove(GameObject.Find("ui_endrank"), 0.3f, "disendrank", 0.0f, -1280.0f));
        });
        playse1("opse", "0");
        StartCoroutine(FadeMove(endrank, 0.3f, string.Empty, 0.0f, 1300.0f));
    }

    private void disendrank()
    {
        Destroy(GameObject.Find("ui_endrank"));

        // The script file and label come from save data, so the ending script that runs next is
        // chosen by the save state.
        readks(sf["event_end1"]);
        readscript(scriptnum);
    }

    private void checklove()
    {
        // An empty sf["event_endlove"] skips the love scene and goes straight to the keep-alert
        // and settlement steps.
        if (sf["event_endlove"] != string.Empty)
        {
            readks(sf["event_endlove"]);
            readscript(scriptnum);
        }
        else
        {
            endcha2();
        }
    }

    private void showendcha()
    {
        GameObject endchaob = (GameObject)Instantiate(myload("ui/ui_endcha", typeof(GameObject)));
        endchaob.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform endcha1 = endchaob.GetComponent<RectTransform>();
        endchaob.transform.localPosition = new Vector3(1.0f, 1.0f, 1.0f);
        endchaob.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Zero offsets and a zero anchored position stretch the panel to fill its parent.
        endcha1.anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
        endcha1.offsetMin = new Vector2(0, 0);
        endcha1.offsetMax = new Vector2(0, 0);
        endchaob.name = "ui_endcha";

        settext(endchaob.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["ui_endcha"]);
        settext(endchaob.transform.Find("Image/Button/Text").gameObject.GetComponent<Text>(), af["ui_endchabt"]);
        // This "no choice" button calls endcha("0"), which leads to the *love_0 label.
        Button bt = endchaob.transform.Find("Image/Button").gameObject.GetComponent<Button>();
        bt.onClick.RemoveAllListeners();
        bt.onClick.AddListener(() =>
        {
            playse1("page", "0");
            endcha("0");

        });

        // sf["event_love"] is a list of character numbers joined by "、". Only the buttons for
        // numbers in that list are kept.
        string[] lovenum = Regex.Split(sf["event_love"], "、", RegexOptions.IgnoreCase);

        for (int i = 1; i <= 3; i++)
        {
            // Only the first three characters have buttons on this panel, whatever _chanum is.
            GameObject chabt = endchaob.transform.Find("ui_mainbt" + i).gameObject;
            bool inlist = false;
            for (int j = 0; j < lovenum.Length; j++)
            {
                if (lovenum[j] == numtostr(i))
                {
                    inlist = true;
                    break;
                }

            }
            if (!inlist)
            {
                Destroy(chabt);
            }
            else
            {
                chabt.transform.Find("mask/Image").GetComponent<Image>().sprite = getchas("cha" + i);
                RectTransform rimage = chabt.transform.Find("mask/Image").GetComponent<RectTransform>();
                // Places the portrait by the character's height value. Height "-1.2" gives ty =
                // -(54 + 121 * 0 / 1.5) = -54, and height "-2.7" gives -(54 + 121 * 1) = -175.
                float ty = -(54 + 121 * ((-strtonumf(sf["cha" + i + "_height"]) - 1.2f) / 1.5f));
                rimage.anchoredPosition = new Vector2(4.0f, ty);
                chabt.transform.Find("mask/Image").GetComponent<Image>().SetNativeSize();
                chabt.transform.Find("mask/Image").GetComponent<RectTransform>().localScale = new Vector3(1.3f, 1.3f, 1.0f);

                settext(chabt.transform.Find("Text1").gameObject.GetComponent<Text>(), sf["cha" + i + "_name"]);
                settext(chabt.transform.Find("Text2").gameObject.GetComponent<Text>(), af["type" + sf["cha" + i + "_type"]]);

                // The button's onClick is cleared before adding a listener, so only the handler
                // below runs, even if a listener was attached to the prefab.
                bt = chabt.GetComponent<Button>();
                bt.onClick.RemoveAllListeners();
                bt.onClick.AddListener(() =>
                {
                    playse1("page", "0");
                    // "ui_mainbt" is nine characters long, so Substring(9) returns the button's
                    // number, such as "2". chabt is declared inside the loop, so each handler
                    // captures its own button.
                    endcha(chabt.name.Substring(9));
                });
            }
        }
        StartCoroutine(FadeIn(endchaob, 0.3f));
    }

    private void endcha(string num)
    {
        if (num != "0")
        {
            // Turns on the Image under the chosen button before the panel fades out.
            GameObject.Find("ui_endcha").transform.Find("ui_mainbt" + num + "/Image").gameObject.SetActive(true);
        }
        StartCoroutine(FadeOut(GameObject.Find("ui_endcha"), 0.3f));
        string[] lovenum = Regex.Split(sf["event_love"], "、", RegexOptions.IgnoreCase);
        readks(sf["event_endlove1"]);
        if (num == "0")
        {
            jumpscript("*love_0");
        }
        else
        {
            // The label depends on how many entries sf["event_love"] has. Exactly two entries lead
            // to *love_1, and any other count leads to *love_2.
            if (lovenum.Length == 2)
            {
                jumpscript("*love_1");
            }
            else
            {
                jumpscript("*love_2");
            }

        }

        // endcha01 and endcha2 read these values later. For example, num "2" with mylanguage
        // "CHZ/" gives {"d":2,"la":"CHZ/"}.
        tf["tempnum"] = num;
        tf["tempitem0"] = "{\"d\":" + num + ",\"la\":\"" + mylanguage + "\"}";
    }
    private void endcha0()
    {
        // When checkkeepbox fails, the player gets a choice, and showchoose is given the
        // showshopend and endcha01 callback names. When it passes, the request is sent at once.
        if (!checkkeepbox())
        {
            showchoose(af["nokeepbox"], "showshopend", "endcha01", true);
        }
        else
        {
            endcha01();

        }
    }
    private void endcha01()
    {
        // Posts the JSON from tf["tempitem0"] to endlove.php, naming endcha1 and endcha01 as the
        // two callbacks, so endcha must have run first.
        StartCoroutine(getpost("endlove.php", true, "endcha1", "endcha01", string.Empty, string.Empty, tf["tempitem0"], false));
    }

    private void endcha1()
    {
        if (sf["event_endlove2"] != string.Empty)
        {
            playbgm("bgm1");
            // tf["tempnum"] is replaced by the character number in sf["event_lovenum"], and
            // endcha2 uses it for the name in the keep alert.
            tf["tempnum"] = sf["event_lovenum"];
            readks(sf["event_endlove2"]);
            readscript(scriptnum);
        }
        else
        {
            endcha2();
        }
    }

    private void endcha2()
    {
        stopbgm();
        if (sf["event_getkeep"] == "1")
        {
            playse1("win", "0");
            // The alert text is three af pieces around the name of character tf["tempnum"], and
            // endcha3 is given as its callback, so settlement starts only after the alert is
            // handled.
            showalert(af["alert_getkeep0"]+ sf["cha" + tf["tempnum"] + "_name"]+ af["alert_getkeep1"]+ af["alert_getkeep2"],"endcha3", true, false);
        }
        else
        {
            endcha3();
        }
    }

    private void endcha3()
    {

        StartCoroutine(showsettle());
    }

    IEnumerator showsettle()
    {

        // Sets the in-game time, month and day before the top bar is shown.
        sf["time"] = "2";
        sf["mon"] = "4";
        sf["day"] = "12";

        showtop0();
        for (int i = 1; i <= _chanum; i++)
        {
            // Characters whose sf["chaN_equit"] is "2" get no settlement card and add nothing to
            // sf["money"].
            if (sf["cha" + i + "_equit"] != "2")
            {
                GameObject settle = (GameObject)Instantiate(myload("ui/ui_settle", typeof(GameObject)));
                settle.transform.SetParent(myui.transform);
                Resources.UnloadUnusedAssets();
                RectTransform settle1 = settle.GetComponent<RectTransform>();
                settle1.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                settle1.anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);
                settle.name = "ui_settle";
                settext(settle.transform.Find("Text").gameObject.GetComponent<Text>(), sf["cha" + i + "_name"] + " " + af["tag6"]);
                // Text1 starts at the character's sf["chaN_enyi"] amount, and the later steps read
                // their amounts back from this text.
                settext(settle.transform.Find("Text1").gameObject.GetComponent<Text>(), sf["cha" + i + "_enyi"]);
                settle.transform.Find("Text2").gameObject.GetComponent<Text>().gameObject.SetActive(false);
                StartCoroutine(FadeIn(settle, 0.3f));

                yield return new WaitForSeconds(0.8f);
                if (sf["cha" + i + "_end"] != "4")
                {
                    settle.transform.Find("Text2").gameObject.GetComponent<Text>().gameObject.SetActive(true);
                    settext(settle.transform.Find("Text2").gameObject.GetComponent<Text>(), af["ui_settle" + sf["cha" + i + "_end"]]);
                    settle.transform.Find("Text2").gameObject.GetComponent<Animator>().Play("ui_settlet", -1, 0f);
                    // Endings 1, 2 and 3 multiply the amount by 50, 10 and 5. Any other value
                    // except "4" keeps the factor at 1, so the count-up loop below does not run.
                    int xishu = 1;
                    if (sf["cha" + i + "_end"] == "1")
                    {
                        xishu = 50;
                    }
                    else if (sf["cha" + i + "_end"] == "2")
                    {
                        xishu = 10;
                    }
                    if (sf["cha" + i + "_end"] == "3")
                    {
                        xishu = 5;
                    }

                    int money = strtonum(settle.transform.Find("Text1").gameObject.GetComponent<Text>().text);
                    int dmoney = money * xishu;
                    playse1("bell", "0", true);
                    // The count-up takes about 50 frames with a step of at least 1. For example,
                    // 120 with ending 2 gives a target of 1200 and a step of 1080 / 50 = 21, and
                    // the last step is clamped to 1200.
                    int pmoney = (dmoney - money) / 50;
                    if (pmoney < 1)
                    {
                        pmoney = 1;
                    }
                    while (dmoney > money)
                    {
                        money += pmoney;
                        if (money > dmoney)
                        {
                            money = dmoney;
                        }
                        settext(settle.transform.Find("Text1").gameObject.GetComponent<Text>(), numtostr(money));
                        yield return null;
                    }
                    stopse1();
                }

                // The character whose number matches sf["event_lovenum"] gets a further ×2 on top
                // of any ending factor, shown in the same Text2 label.
                if (sf["event_lovenum"] == numtostr(i))
                {
                    settle.transform.Find("Text2").gameObject.GetComponent<Text>().gameObject.SetActive(true);
                    settext(settle.transform.Find("Text2").gameObject.GetComponent<Text>(), af["ui_settle4"]);
                    settle.transform.Find("Text2").gameObject.GetComponent<Animator>().Play("ui_settlet", -1, 0f);
                    int xishu = 2;
                    int money = strtonum(settle.transform.Find("Text1").gameObject.GetComponent<Text>().text);
                    int dmoney = money * xishu;
                    playse1("bell", "0", true);
                    int pmoney = (dmoney - money) / 50;
                    if (pmoney < 1)
                    {
                        pmoney = 1;
                    }
                    while (dmoney > money)
                    {
                        money += pmoney;
                        if (money > dmoney)
                        {
                            money = dmoney;
                        }
                        settext(settle.transform.Find("Text1").gameObject.GetComponent<Text>(), numtostr(money));
                        yield return null;
                    }
                    stopse1();
                }

                playse1("bell", "0", true);
                GameObject settlep = (GameObject)Instantiate(myload("ui/ui_settlep", typeof(GameObject)));
                settlep.transform.SetParent(myui.transform);
                Resources.UnloadUnusedAssets();
                settlep.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                settlep.transform.localPosition = new Vector3(2.0f, 1.0f, 0.0f);
                settlep.name = "ui_settlep";
                // The final amount is parsed back from the card's text, so it includes both
                // multipliers.
                int money1 = strtonum(settle.transform.Find("Text1").gameObject.GetComponent<Text>().text);
                StartCoroutine(FadeOut(settle, 0.8f));
                yield return new WaitForSeconds(1.3f);



                // The amount is added to the saved total before the animation. The top bar then
                // counts from its shown value up to the new sf["money"].
                sf["money"] = numtostr(strtonum(sf["money"]) + money1);
                if (money1 > 0)
                {
                    playse1("money", "0");
                    Text text = GameObject.Find("ui_top").transform.Find("bg/Image/Text").gameObject.GetComponent<Text>();
                    int money = strtonum(text.text);
                    int dmoney = strtonum(sf["money"]);
                    int pmoney = (dmoney - money) / 50;
                    if (pmoney < 1)
                    {
                        pmoney = 1;
                    }
                    while (dmoney > money)
                    {
                        money += pmoney;
                        if (money > dmoney)
                        {
                            money = dmoney;
                        }
                        settext(text, numtostr(money));
                        yield return null;
                    }
                }
            }
        }
        // Stops the bell sound started for the last card, then pauses, hides the top bar and runs
        // the final ending script.
        stopse1();
        yield return new WaitForSeconds(0.5f);
        distop();
        end3_0();
    }

    private void distop()
    {
        // FadeOut is given 142 on y here, the same value as the top bar's own offset.
        StartCoroutine(FadeOut(GameObject.Find("ui_top"), 0.3f, string.Empty, 0.0f, 142.0f));
    }


    private void end3_0()
    {
        readks(sf["event_end2"]);
        readscript(scriptnum);
    }

    private void end3()
    {
        recokeep();
    }

    private void poetevent1()
    {
        sf["onpoetevent"] = "1";
        addtime();
    }

    private void showmomo(string part)
    {
        // Builds a script label from the body part, the time of day, the character's feeling and a
        // random number, then jumps to it in the character's sf["chaN_eventmomo"] script.
        onmomo = false;
        disroomsys(string.Empty);
        readks(sf["cha" + tf["tempnum"] + "_eventmomo"]);
        string backname = "*" + part;
        string dn = "d";
        if (sf["time"] == "3")
        {
            dn = "n";
        }
        string fn = "n";
        // A feeling of 40 or more picks the "l" labels, and anything lower picks "n".
        if (strtonum(sf["cha" + tf["tempnum"] + "_feel"]) >= 40)
        {
            fn = "l";
        }
        // Random.Range with floats includes both ends, and the cast cuts off the fraction, so rn
        // is 1, 2 or 3.
        int rn = (int)UnityEngine.Random.Range(1.0f, 3.99f);
        // Character 4 has its own rules. sf["poetend1"] == "2" sends it to *refusemomo1–3, and
        // sf["event_poet1"] == "2" sends it to *cantmomo.
        if (tf["tempnum"] == "4")
        {
            if (sf["poetend1"] != "2")
            {
                if (sf["event_poet1"] != "2")
                {
                    if (sf["time"] == "3" && part == "body")
                    {
                        // At night on "body", tf["poetnum"] cycles empty→1→2→3→1, giving *bodyn1,
                        // *bodyn2 and *bodyn3 in turn. The top bar is hidden when the cycle
                        // reaches 3.
                        if (tf["poetnum"] == string.Empty)
                        {
                            tf["poetnum"] = "1";
                        }
                        else
                        {
                            if (tf["poetnum"] == "1")
                            {
                                tf["poetnum"] = "2";
                            }
                            else if (tf["poetnum"] == "2")
                            {
                                tf["poetnum"] = "3";
                                distop();
                            }
                            else
                            {
                                tf["poetnum"] = "1";
                            }
                        }
                        backname = backname + dn + tf["poetnum"];
                        jumpscript(backname);
                    }
                    else
                    {
                        backname = backname + dn + rn;
                        jumpscript(backname);
                    }
                }
                else
                {
                    backname = "*cantmomo";
                    jumpscript(backname);

                }
            }
            else
            {
                backname = "*refusemomo" + rn;
                jumpscript(backname);

            }
        }
        else
        {
            // For example, part "head" in the daytime with feeling 55 and rn 2 gives "*headdl2".
            backname = backname + dn + fn + rn;
            jumpscript(backname);
        }
    }

    public void settfnum(string key, string value)
    {
        // A public way to write one tf entry from outside this class.
        tf[key] = value;
    }

    public void failbuy()
    {
        // Hides the busy marker on the price row buycost lit (named by its costlist entry, kept in
        // tf["tempitem"]). This needs the shop to be open.
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/" + tf["tempitem"] + "/Image").gameObject.SetActive(false);
        // After the alert, the busy icon is hidden so the player can act again.
        showalert(af["ui_failbuy"], string.Empty, false, false);
        diswaiticon();
    }
    private UnityEngine.Object myload(string path, Type systemTypeInstance)
    {
        // Resources.Load returns null for a path that does not exist, and the Instantiate calls
        // above would then fail.
        return Resources.Load(path, systemTypeInstance);
    }


}
