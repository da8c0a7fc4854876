/*
 * Builds the end-of-day screens and sends the requests that go with them, all working through the
 * shared string dictionaries sf, tf and af. showsmr fills one summary row per character with its
 * last action and up to three stat changes, and showsmr1 fades the rows in one by one. Only after
 * that does showsmr1 add a full-screen touch layer, which dissmr uses to close the summary. The
 * act, trophy and ending methods store a JSON body in tf["tempitem"] where one is needed, then
 * pass it and method names as strings to getpost. The ending requests name recokeep, which lets
 * the player spend item3_3 to mark up to three characters for the keep box, confirmed through
 * enterrecokeep or refused through disrecokeep. The shop panel can be opened from the keep panel,
 * and disshopend refreshes the keep panel's counters when the shop closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using System;
public partial class gamestart : MonoBehaviour
{

    /// <summary>
    /// Instantiates the summary prefab, scales it to the screen, writes each character's row, and
    /// only then starts showsmr1 to reveal the rows.
    /// </summary>
    void showsmr() {
		GameObject clone = Instantiate(myload("ui/ui_smr", typeof(GameObject))) as GameObject;
		clone.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
		RectTransform clone1 = clone.GetComponent<RectTransform>();
        float sc = 1;
        // Aspect 2 or more scales to 0.9 and aspect below 1.4 scales to 0.83; anything else stays
        // at 1. For example, 16:9 (1.78) keeps 1 and 4:3 (1.33) gets 0.83.
        if (Camera.main.aspect >= 2) {
            sc = 0.9f;
        }
        if (Camera.main.aspect < 1.4) {
            sc = 0.83f;
        }
		clone1.transform.localScale = new Vector3(sc,sc,1);
		clone1.transform.localPosition = new Vector3(0,0,0);
		clone1.offsetMax = new Vector2(0,0);
		clone1.offsetMin = new Vector2(0,0);
		// showsmr1 and dissmr look the panel up by this exact name.
		clone.name = "ui_smr";


        List<int> chaarr = rechaarr();
        for (int i = 0; i < chaarr.Count;i++) {
            int num = chaarr[i];
            // Row i uses child Image{i}, so the prefab needs at least as many Image children as
            // rechaarr returns. Otherwise Find returns null and .gameObject throws.
            GameObject clone2 = clone.transform.Find("Image" + i).gameObject;
            string str = sf["cha" + num + "_name"];
            // Act 6 with changerank 1 gets the act6_1 text instead of act6. Acts 3, 4 and 12 with
            // changerank 1 get their own text followed by act3_1.
            if (sf["cha" + num + "_lastact"] == "6" && sf["cha" + num + "_changerank"] == "1")
            {
                str += af["act6_1"];
            }
            else if ((sf["cha" + num + "_lastact"] == "3" || sf["cha" + num + "_lastact"] == "4" || sf["cha" + num + "_lastact"] == "12") && sf["cha" + num + "_changerank"] == "1")
            {
                str += af["act" + sf["cha" + num + "_lastact"]] + af["act3_1"];
            }
            else {
                str += af["act" + sf["cha" + num + "_lastact"]];
            }
            settext(clone2.transform.Find("Text0").gameObject.GetComponent<Text>(), str);

            //tf
            tf["lastn1"] = sf["cha" + num + "_lastfame"];
            // The six previous and current stats go into tf under lastn1..6 and n1..6, so a change
            // slot's stat index picks both values by key. For example, index "2" reads lastcommu
            // and commu.
            tf["lastn2"] = sf["cha" + num + "_lastcommu"];
            tf["lastn3"] = sf["cha" + num + "_lastknowledge"];
            tf["lastn4"] = sf["cha" + num + "_lasttired"];
            tf["lastn5"] = sf["cha" + num + "_lastmoney"];
            tf["lastn6"] = sf["cha" + num + "_lastenyi"];

            tf["n1"] = sf["cha" + num + "_fame"];
            tf["n2"] = sf["cha" + num + "_commu"];
            tf["n3"] = sf["cha" + num + "_knowledge"];
            tf["n4"] = sf["cha" + num + "_tired"];
            tf["n5"] = sf["cha" + num + "_money"];
            tf["n6"] = sf["cha" + num + "_enyi"];
            // Each character has three change slots. A slot with an empty stat name gets empty
            // text and keeps its old colour.
            for (int j = 1; j <= 3; j++) {
                str = string.Empty;
                if (sf["cha" + num + "_change" + j + "name"] != string.Empty) {
                    string ss = sf["cha" + num + "_change" + j + "name"];
                    // Produces the stat tag, then "old => new", for example "10 => 14".
                    str = af["tag" + ss] + " " + tf["lastn" + ss] + " => " + tf["n" + ss];
                    settext(clone2.transform.Find("Text" + j).gameObject.GetComponent<Text>(), str);
                    //color
                    int k1 = strtonum(tf["lastn" + ss]);
                    int k2 = strtonum(tf["n" + ss]);
                    bool isred = false;
                    // Stat 4 (tired) turns red when it rises, and every other stat turns red when
                    // it falls. For example, fame 10 to 8 is red and tired 3 to 5 is red. Equal
                    // values are never red.
                    if (ss == "4")
                    {
                        if (k1 < k2) {
                            isred = true;
                        }
                    }
                    else
                    {
                        if (k1 > k2) {
                            isred = true;
                        }
                    }
                    if (isred)
                    {
                        clone2.transform.Find("Text" + j).gameObject.GetComponent<Text>().color = new Color32(255, 189, 189, 255);
                    }
                    else
                    {
                        clone2.transform.Find("Text" + j).gameObject.GetComponent<Text>().color = new Color32(251, 255, 184, 255);
                    }
                }
                else {
                    settext(clone2.transform.Find("Text" + j).gameObject.GetComponent<Text>(), string.Empty);

                }
            }
        }
        // The reveal starts only after every row has its text.
        StartCoroutine(showsmr1());
    }
    /// <summary>
    /// Fades row i in, then waits 0.3 s before the next row. After the last row it waits another
    /// 0.3 s, so three characters make the touch layer appear after 1.2 s.
    /// </summary>
    IEnumerator showsmr1() {
            GameObject clone = GameObject.Find("ui_smr");
            // Calls rechaarr again and relies on it returning the same list that showsmr used to
            // fill the rows.
            List<int> chaarr = rechaarr();
		for (int i = 0; i < chaarr.Count; i++) {
            StartCoroutine(FadeIn(clone.transform.Find("Image" + i).gameObject,0.3f));
            yield return new WaitForSeconds(0.3f);
        }
            yield return new WaitForSeconds(0.3f);

		// The touch layer is added only after all rows have appeared, so a tap cannot close the
		// summary before it is fully shown.
		GameObject clone1 = Instantiate(myload("ui/screentouch", typeof(GameObject))) as GameObject;
		clone1.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
		RectTransform clone1tr = clone1.GetComponent<RectTransform>();
		clone1tr.anchoredPosition = new Vector3(0,0,0);
		clone1tr.offsetMin = new Vector2(0,0);
		clone1tr.offsetMax = new Vector2(0,0);
	    clone1.transform.localPosition = new Vector3(1,1,1);
		clone1.transform.localScale = new Vector3(1,1,1);
		clone1.name = "screentouch";
		Button clone1bt = clone1.GetComponent<Button>();
		// A tap anywhere on the overlay closes the summary through dissmr.
		clone1bt.onClick.AddListener(delegate() {
			dissmr();
		});
	}
    /// <summary>
    /// Removes the touch layer first so it cannot be tapped again while the panel fades. It passes
    /// "checkdayend" to FadeOut along with the panel.
    /// </summary>
    void dissmr() {
		Destroy(GameObject.Find("screentouch"));
        StartCoroutine(FadeOut(GameObject.Find("ui_smr"), 0.3f, "checkdayend", 0, 0, true));
    }

		/// <summary>
		/// Twelve parameterless wrappers, each fixing one act number for changeact.
		/// </summary>
		void changeact1() {
			changeact(1);
		}

		void changeact2() {
			changeact(2);
		}

		void changeact3() {
			changeact(3);
		}

		void changeact4() {
			changeact(4);
		}

		void changeact5() {
			changeact(5);
		}

		void changeact6() {
			changeact(6);
		}

		void changeact7() {
			changeact(7);
		}

		void changeact8() {
			changeact(8);
		}

		void changeact9() {
			changeact(9);
		}

		void changeact10() {
			changeact(10);
		}

		void changeact11() {
			changeact(11);
		}

		void changeact12() {
			changeact(12);
		}

    void changeact(int num) {
        // The body keeps tempnum unquoted and act quoted. For example, tempnum 2 with act 5 gives
        // {"tempnum":2,"act":"5"}.
        tf["tempitem"] = "{\"tempnum\":" + tf["tempnum"] + ",\"act\":\"" + num + "\"}";
        changeact0();
    }
    /// <summary>
    /// Reads the body from tf rather than from a parameter, and passes its own name to getpost, so
    /// a call by name resends the same body.
    /// </summary>
    void changeact0() {
        StartCoroutine(getpost("changeact.php", true, string.Empty, "changeact0", "error_to_start", string.Empty, tf["tempitem"], false));
    }
    void gettro(string num) {
        mylog("gettro" + num);
        // Stops when tro{num} is already "1" or "2". Otherwise it stores the number in tempitem1
        // for gettro2 and sends it with the language.
        if (sf["tro" + num] != "2" && sf["tro" + num] != "1") {
            tf["tempitem"] = "{\"b\":" + num + ",\"la\":\"" + mylanguage + "\"}";
            tf["tempitem1"] = num;
            gettro1();
        }
    }
    void gettro1() {
        mylog("gettro1");
        StartCoroutine(getpost("gettro.php", true, "gettro2", "gettro1", string.Empty, string.Empty, tf["tempitem"], true));
    }
    void gettro2() {
        mylog("gettro2");
        // Without an af text for this trophy it only logs the number and shows no popup.
        if (af["tro" + tf["tempitem1"]] == string.Empty) {
            mylog(tf["tempitem1"]);
            return;
        }
        GameObject clone = Instantiate(myload("ui/ui_tro", typeof(GameObject))) as GameObject;
        clone.transform.SetParent(myui.transform);
        clone.GetComponent<RectTransform>().anchoredPosition = new Vector2(-380,85);
        clone.GetComponent<RectTransform>().localScale = new Vector3(1,1,1); 
        Resources.UnloadUnusedAssets();
        clone.name = "ui_tro";
        settext(clone.transform.Find("Text").gameObject.GetComponent<Text>(), af["gettro"] + af["tro" + tf["tempitem1"]]);
        // FadeIn receives the name gettro3 and the offsets 0, -170. gettro3 then waits 3 through
        // waittime0 and calls gettro4, which fades out with the opposite offset of 170.
        StartCoroutine(FadeIn(clone, 0.4f, "gettro3", 0, -170, true));
    }
    void gettro3(GameObject clone) {
        mylog("gettro3");
        StartCoroutine(waittime0(3, "gettro4", clone));
    }
    /// <summary>
    /// clone defaults to null, and the fade-out runs only when a live object is passed in.
    /// </summary>
    void gettro4(GameObject clone = null) {
        mylog("gettro4");
        if (clone) {
            StartCoroutine(FadeOut(clone, 0.4f, string.Empty, 0, 170, true));
        }

    }
    /// <summary>
    /// Each ending method posts to its own php and names recokeep, its own name, and error_to_start
    /// in the getpost call.
    /// </summary>
    void end1() {
        StartCoroutine(getpost("end1.php", true, "recokeep", "end1", "error_to_start", string.Empty, string.Empty, false));
    }
    void end2() {
        StartCoroutine(getpost("end2.php", true, "recokeep", "end2", "error_to_start", string.Empty, string.Empty, false));
    }
    void endzk1() {
        StartCoroutine(getpost("endzk1.php", true, "recokeep", "endzk1", "error_to_start", string.Empty, string.Empty, false));
    }
    void endzk2() {
        StartCoroutine(getpost("endzk2.php", true, "recokeep", "endzk2", "error_to_start", string.Empty, string.Empty, false));
    }
    void endpoet1()
    {
        StartCoroutine(getpost("endpoet1.php", true, "recokeep", "endpoet1", "error_to_start", string.Empty, string.Empty, false));
    }
    void endpoet2()
    {
        StartCoroutine(getpost("endpoet2.php", true, "recokeep", "endpoet2", "error_to_start", string.Empty, string.Empty, false));
    }
    /// <summary>
    /// Builds the keep panel. It shows the item3_3 count (empty counts as 0) and the stored-item
    /// count over the keepbox capacity, then wires the shop, back and confirm buttons.
    /// </summary>
    void recokeep() {
		GameObject clone = Instantiate(myload("ui/ui_recokeep", typeof(GameObject))) as GameObject;
		clone.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
		RectTransform clone1 = clone.GetComponent<RectTransform>();
	    clone.transform.localPosition = new Vector3(1,1,1);
		clone.transform.localScale = new Vector3(1,1,1);
		clone1.anchoredPosition = new Vector3(0,0,0);
		clone1.offsetMin = new Vector2(0,0);
		clone1.offsetMax = new Vector2(0,0);
		clone.name = "ui_recokeep";

        string num = sf["item3_3"];
        if (num == string.Empty) {
            num = "0";
        }
        settext(clone.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["ui_recokeep"] + num);
        settext(clone.transform.Find("Image/Text1").gameObject.GetComponent<Text>(), af["ui_recokeep1"] + getkeepnum() + "/" + sf["keepbox"]);
        settext(clone.transform.Find("Image/Button/Text").gameObject.GetComponent<Text>(), af["ui_recokeep_bt"]);

        settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_cancel"]);
        settext(clone.transform.Find("enterbt/Text").gameObject.GetComponent<Text>(), af["ui_enter"]);
        Button clone1bt = clone.transform.Find("Image/Button").gameObject.GetComponent<Button>();
        clone1bt.onClick.RemoveAllListeners();
		clone1bt.onClick.AddListener(delegate() {
			playse1("page","0",false);
            showshopend();
		});        
        clone1bt = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
        clone1bt.onClick.RemoveAllListeners();
		clone1bt.onClick.AddListener(delegate() {
			playse1("page","0",false);
            // Backing out asks first, and showchoose is given disrecokeep as the name to run.
            showchoose(af["alert_askrecokeep"], "disrecokeep", string.Empty, true);
		});
        clone1bt = clone.transform.Find("enterbt").gameObject.GetComponent<Button>();
        // Confirm starts disabled, and clickreco enables it once a character is marked.
        clone1bt.interactable = false;
        clone1bt.onClick.RemoveAllListeners();
		clone1bt.onClick.AddListener(delegate() {
			playse1("page","0",false);
            enterrecokeep();
		});
        // event_reco lists the character numbers that may be kept, separated by "、". When it is
        // empty, all three are offered.
        if (sf["event_reco"] == string.Empty) {
            sf["event_reco"] = "1、2、3";
        }
        string[] recoarr = Regex.Split(sf["event_reco"], "、", RegexOptions.IgnoreCase);
        for (int i = 1; i <= 3; i++)
        {
            GameObject clone2 = clone.transform.Find("ui_mainbt" + i).gameObject;
            bool inlist = false;
            for (int j = 0; j < recoarr.Length; j++) {
                if (recoarr[j] == numtostr(i)) {
                    inlist = true;
                    break;
                }
            }
            // Characters not in the list lose their button. For example, "1、3" removes ui_mainbt2,
            // and later loops skip it because Find returns null.
            if (!inlist) {
                Destroy(clone2);
                continue;
            }
            clone2.transform.Find("mask/Image").GetComponent<Image>().sprite = getchas("cha" + i);
            RectTransform cloneTR = clone2.transform.Find("mask/Image").GetComponent<RectTransform>();
            // Places the portrait by the character's height. A height of -2.7 gives -(54+121*1) =
            // -175, and a height of 0 gives -(54-96.8) = 42.8.
            float ty = -(54 + 121 * ((-strtonumf(sf["cha" + i + "_height"]) - 1.2f) / 1.5f));
            cloneTR.anchoredPosition = new Vector2(4, ty);
            clone2.transform.Find("mask/Image").GetComponent<Image>().SetNativeSize();
            clone2.transform.Find("mask/Image").GetComponent<RectTransform>().localScale = new Vector3(1.3f, 1.3f, 1);
            settext(clone2.transform.Find("Text1").gameObject.GetComponent<Text>(), sf["cha" + i + "_name"]);
            settext(clone2.transform.Find("Text2").gameObject.GetComponent<Text>(), af["type" + sf["cha" + i + "_type"]]);
            clone1bt = clone2.gameObject.GetComponent<Button>();
            clone1bt.onClick.RemoveAllListeners();
            clone1bt.onClick.AddListener(delegate () {
                playse1("page", "0", false);
                // Passes the button name, for example "ui_mainbt2", which clickreco finds again
                // under the panel.
                clickreco(clone2.name);
            });
        }

        StartCoroutine(FadeIn(clone, 0.3f));
    }
    /// <summary>
    /// Toggles a character's mark, the child Image. keepnum starts as the stored items plus the
    /// marks already set.
    /// </summary>
    void clickreco(string btname) {
        GameObject clone = GameObject.Find("ui_recokeep");
        GameObject clone2 = clone.transform.Find(btname).gameObject;
        int tempnum = 0;//temp keepnum
        for (int i = 1; i <= 3; i++) {
            // Buttons removed for event_reco give a null Find and are skipped.
            if (clone.transform.Find("ui_mainbt" + i) && clone.transform.Find("ui_mainbt" + i + "/Image").gameObject.active) {
                tempnum++;
            }
        }
        int keepnum = getkeepnum() + tempnum;

        if (!clone2.transform.Find("Image").gameObject.active)
        {
            bool canpick = false;
            string nums = sf["item3_3"];
            if (nums == string.Empty)
            {
                nums = "0";
            }
            int num = strtonum(nums);
            keepnum++;
            int max = strtonum(sf["keepbox"]);
            // A mark needs one free box and at least one item3_3. For example, 2 stored, 1 marked,
            // keepbox 4 and item3_3 1 gives keepnum 4, which is within 4, so the mark is set and
            // item3_3 drops to 0.
            if (keepnum <= max && num > 0)
            {
                canpick = true;
            }
            if (canpick)
            {
                clone2.transform.Find("Image").gameObject.SetActive(true);
                num--;
                clone.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable = true;
                settext(clone.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["ui_recokeep"] + num);
                settext(clone.transform.Find("Image/Text1").gameObject.GetComponent<Text>(), af["ui_recokeep1"] + keepnum + "/" + sf["keepbox"]);
                // The item is deducted in sf as soon as the mark is set, not on confirm, and
                // unmarking gives it back.
                sf["item3_3"] = numtostr(num);
            }
        }
        else {
            string nums = sf["item3_3"];
            if (nums == string.Empty)
            {
                nums = "0";
            }
            // The clicked button was counted as marked above, so unmarking takes one back off the
            // count.
            keepnum--;
            int num = strtonum(nums);
            num++;


            clone2.transform.Find("Image").gameObject.SetActive(false);
            settext(clone.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["ui_recokeep"] + num);
            sf["item3_3"] = numtostr(num);
            settext(clone.transform.Find("Image/Text1").gameObject.GetComponent<Text>(), af["ui_recokeep1"] + keepnum + "/" + sf["keepbox"]);
            int tempnum1 = 0;//temp keepnum
            for (int i = 1; i <= 3; i++)
            {
                if (clone.transform.Find("ui_mainbt" + i) && clone.transform.Find("ui_mainbt" + i + "/Image").gameObject.active)
                {
                    tempnum1++;
                }
            }
            // Confirm is disabled again once no character is marked.
            if (tempnum1 <= 0) {
                clone.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable = false;
            }
        }
    }
    /// <summary>
    /// Counts the entries item1_1, item1_2 and so on up to the first empty one, skipping "-1". For
    /// example, "5", "-1", "7", "" gives 2. Any entry after a gap is never counted.
    /// </summary>
    int getkeepnum() {
        int i = 1;
        int j = 0;
        while (sf["item1_" + i] != string.Empty)
        {
            if (sf["item1_" + i] == "-1") { }
            else
            {
                j += 1;
            }
            i += 1;
        }
        return j;
    }
    /// <summary>
    /// True when one more item fits, that is, when keepbox is at least getkeepnum() + 1.
    /// </summary>
    bool checkkeepbox()
    {
        int keepnum = getkeepnum();
        int num = strtonum(sf["keepbox"]);
        if (num < keepnum + 1)
        {
            return false;
        }
        return true;
    }
    void enterrecokeep() {
        GameObject clone = GameObject.Find("ui_recokeep");
        string tempnum = string.Empty;
        for (int i = 1; i <= 3; i++)
        {
            if (clone.transform.Find("ui_mainbt" + i) && clone.transform.Find("ui_mainbt" + i + "/Image").gameObject.active)
            {
                // The marked numbers are joined with "、" and ended with "0". For example, marks on
                // 1 and 3 give "1、3、0", and no marks give "0".
                tempnum += i + "、";
            }
        }
        tempnum += "0";
        tf["tempitem"] = "{\"d\":\"" + tempnum + "\",\"la\":\"" + mylanguage + "\"}";
        StartCoroutine(FadeOut(GameObject.Find("ui_recokeep"), 0.3f, string.Empty, 0, 0, true));
        // The panel fades out, the request is sent, and an alert is shown at once without waiting
        // for the reply.
        enterrecokeep0();
        showalert(af["alert_recokeep"], string.Empty, false, false);
    }
    void disrecokeep() {
        // Refusing sends d as the bare number 0 and shows no alert.
        tf["tempitem"] = "{\"d\":0,\"la\":\"" + mylanguage + "\"}";
        StartCoroutine(FadeOut(GameObject.Find("ui_recokeep"), 0.3f, string.Empty, 0, 0, true));
        enterrecokeep0();
    }
    void enterrecokeep0() {
        // Both confirm and refuse reach this one request, which names afset.
        StartCoroutine(getpost("recokeep.php", true, "afset", "enterrecokeep0", string.Empty, string.Empty, tf["tempitem"], false));
    }
    void showshopend() {
		// showtop0 runs before the shop is built, and disshopend calls distop when the shop
		// closes.
		showtop0();
		GameObject clone = Instantiate(myload("ui/ui_shopend", typeof(GameObject))) as GameObject;
		clone.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
		RectTransform clone1 = clone.GetComponent<RectTransform>();
		clone1.transform.localScale = new Vector3(1,1,1);
		clone1.offsetMin = new Vector2(0,0);
		clone1.offsetMax = new Vector2(0,0);
		clone1.transform.localPosition = new Vector3(0,0,0);
		// The prefab is ui_shopend but the object is named ui_shop, which is the name disshopend
		// looks up.
		clone.name = "ui_shop";

		settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
		Button clone1bt = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
        clone1bt.onClick.RemoveAllListeners();
		clone1bt.onClick.AddListener(delegate() {
			playse1("page","0",false);
			disshopend();
		});
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["ui_shopbt1"]);

		GameObject clone2 = clone.transform.Find("Image/scrollrect/content").gameObject;
		// Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
		// walks the old children.
		for (int j = 0; j < clone2.transform.childCount; j++) {
			Destroy(clone2.transform.GetChild(j).gameObject);
		}
        // itemcount is read once from af, and buttons are created for items 1 through that count.
        for (int count = strtonum(af["itemcount"]), j = 1; j <= count; j++)
        {
            GameObject clone3 = Instantiate(myload("ui/ui_shop_bt", typeof(GameObject))) as GameObject;
            clone3.transform.SetParent(clone2.transform);
            clone3.name = "ui_itembt" + j;
            clone1 = clone3.GetComponent<RectTransform>();
            clone1.transform.localScale = new Vector3(1, 1, 1);
            settext(clone3.transform.Find("Text0").gameObject.GetComponent<Text>(), af["item" + j]);
            settext(clone3.transform.Find("Text1").gameObject.GetComponent<Text>(), af["item" + j + "t"]);
            settext(clone3.transform.Find("Text2").gameObject.GetComponent<Text>(), af["item" + j + "c"]);
            // Items 7 and 8 hide the owned-count label. The others show "X" and sf item3_{j}, with
            // an empty value shown as 0.
            if (j == 7 || j == 8)
            {
                clone3.transform.Find("Text3").gameObject.SetActive(false);
            }
            else
            {
                string num = "0";
                if (sf["item3_" + j] != string.Empty)
                {
                    num = sf["item3_" + j];
                }
                settext(clone3.transform.Find("Text3").gameObject.GetComponent<Text>(), "X" + num);
            }
            clone3.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = myload("ui/item" + j, typeof(Sprite)) as Sprite;
            clone3.transform.Find("Image0").gameObject.GetComponent<Image>().sprite = myload("ui/icon2", typeof(Sprite)) as Sprite;
            clone1bt = clone3.gameObject.GetComponent<Button>();
            clone1bt.onClick.RemoveAllListeners();
            clone1bt.onClick.AddListener(delegate ()
            {
                playse1("page", "0", false);
                // Substring(9) removes the 9 characters of "ui_itembt", so "ui_itembt12" becomes
                // "12".
                buyitem(clone3.name.Substring(9));
            });
        }
        // costlist is split on commas. Each entry serves as the button name and as the af key, and
        // its price comes from tf under af["costname"] + entry + "c".
        string[] costarr = Regex.Split(af["costlist"], ",", RegexOptions.IgnoreCase);
        for (int i = 0; i < costarr.Length; i++) {
            GameObject clone3 = Instantiate(myload("ui/ui_shop_bt", typeof(GameObject))) as GameObject;
            clone3.transform.SetParent(clone2.transform);
            clone3.name = costarr[i];
            clone1 = clone3.GetComponent<RectTransform>();
            clone1.transform.localScale = new Vector3(1, 1, 1);
            settext(clone3.transform.Find("Text0").gameObject.GetComponent<Text>(), af[costarr[i]]);
            settext(clone3.transform.Find("Text1").gameObject.GetComponent<Text>(), af[costarr[i] + "t"]);
            settext(clone3.transform.Find("Text2").gameObject.GetComponent<Text>(), tf[af["costname"] + costarr[i] + "c"]);
            clone3.transform.Find("Text3").gameObject.SetActive(false);
            // The icon is chosen by the entry's position in the list, cost0, cost1 and so on, not
            // by its name.
            clone3.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = myload("ui/cost" + i, typeof(Sprite)) as Sprite;
            clone3.transform.Find("Image0").gameObject.SetActive(false);
            clone1bt = clone3.gameObject.GetComponent<Button>();
            clone1bt.onClick.RemoveAllListeners();
            clone1bt.onClick.AddListener(delegate () {
                playse1("page", "0", false);
                buycost(clone3.name);
            });
        }

		StartCoroutine(FadeIn(clone,0.3f));	
	}
	/// <summary>
	/// When the keep panel is still open, its item3_3 and keep counts are refreshed, since shop
	/// purchases may have changed them. Otherwise endcha0 runs.
	/// </summary>
	void disshopend() {
        string num = sf["item3_3"];
        if (num == string.Empty) {
            num = "0";
        }
        if (GameObject.Find("ui_recokeep"))
        {
            GameObject clone = GameObject.Find("ui_recokeep");
            settext(clone.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["ui_recokeep"] + num);
            int tempnum = 0;//temp keepnum
            for (int i = 1; i <= 3; i++)
            {
                if (clone.transform.Find("ui_mainbt" + i) && clone.transform.Find("ui_mainbt" + i + "/Image").gameObject.active)
                {
                    tempnum++;
                }
            }
            // Recounts the marks so the capacity line matches clickreco's count of stored items
            // plus current marks.
            int keepnum = getkeepnum() + tempnum;
            settext(GameObject.Find("ui_recokeep").transform.Find("Image/Text1").gameObject.GetComponent<Text>(), af["ui_recokeep1"] + keepnum + "/" + sf["keepbox"]);

        }
        else {
            endcha0();
        }

		StartCoroutine(FadeOut(GameObject.Find("ui_shop"), 0.3f, string.Empty, 0, 0, true));

		// Pairs with the showtop0 call made when the shop opened.
		distop();
	}



}
