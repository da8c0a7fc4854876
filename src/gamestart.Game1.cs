/*
 * Runs the first mini-game from rank choice to the return to the room, including a rank list, a
 * paid entry and a server call, a tutorial on first play, a scrolling strip of cells the player
 * taps, and a grade with an experience count-up. Steps are chained by passing the next method's
 * name as a string to FadeIn, FadeOut, getpost, showchoose and waittime0, so renaming a method
 * means updating those strings. The steps share tf["tempnum"], tf["temprank"] and tf["type"], plus
 * the fields game1list, gametouch, addt, noskip and tempn. The main order is gogame10 → gogame11 →
 * gogame12 → gogame13, then showgame1 → tutorial → showgame101 → showgame12(1) → showgame13 →
 * showgame12(0) → gameover1 → gameover2 → gameover4 → disgameover0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class gamestart : MonoBehaviour
{
    //->游戏1
    void gogame10()
    {
        GameObject currobj = (GameObject)Instantiate(myload("ui/ui_selectrank", typeof(GameObject)));
        currobj.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.localScale = new Vector3(1, 1, 1);
        // Zeroing both offsets makes the rect match its anchors exactly, so the panel takes the
        // anchored area of myui with no margin.
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        currobj.name = "ui_selectrank";
        string a = string.Empty;
        // Each of the two slots shows af["nopre"] unless it holds a positive number. The empty
        // check comes first, so strtonum never sees an empty slot. For example, game1mag1 = "3"
        // appends af["pregame1c3"]. Only the first slot adds a newline.
        if (sf["cha" + tf["tempnum"] + "_game1mag1"] != string.Empty && strtonum(sf["cha" + tf["tempnum"] + "_game1mag1"]) > 0)
        {
            a += af["pregame1c" + sf["cha" + tf["tempnum"] + "_game1mag1"]]+"\n";
        }
        else
        {
            a += af["nopre"]+"\n";
        }
        if (sf["cha" + tf["tempnum"] + "_game1mag2"] != string.Empty && strtonum(sf["cha" + tf["tempnum"] + "_game1mag2"]) > 0)
        {
            a += af["pregame1c" + sf["cha" + tf["tempnum"] + "_game1mag2"]];
        }
        else
        {
            a += af["nopre"];
        }
        //设置文本
        settext(currobj.transform.Find("title/Text").gameObject.GetComponent<Text>(), af["ui_gogame1rank"] + a);
        settext(currobj.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
        //backbt
        Button backBt = currobj.transform.Find("backbt").gameObject.GetComponent<Button>();
        // Clearing before adding means a rebuilt panel never stacks a second back handler that was
        // added in code.
        backBt.onClick.RemoveAllListeners();
        backBt.onClick.AddListener(delegate{
            playse1("page","0",false);
            disgame1rank();
        });
        GameObject fullcont = currobj.transform.Find("Image/scrollrect/content").gameObject;
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop and every old row is visited.
        for (int n = 0; n < fullcont.transform.childCount; n++)
        {
            Destroy(fullcont.transform.GetChild(n).gameObject);
        }
        // Ranks go from 9 down to 0, so higher indexes are appended to the list first. A rank gets
        // a button only when its game1rank counter is at least 1.
        for (int i = 9; i >= 0; i--)
        {
            if (strtonum(sf["cha" + tf["tempnum"] + "_game1rank" + i]) >= 1)
            {
                //生成按钮
                GameObject bt = (GameObject)Instantiate(myload("ui/ui_selectrank_bt", typeof(GameObject)));
                bt.transform.SetParent(fullcont.transform);
                // "ui_itembt" is nine characters long, so Substring(9) below gives the rank back,
                // and "ui_itembt7" yields "7". gogame11 also finds this button by the same name.
                bt.name = "ui_itembt" + i;
                rect = bt.GetComponent<RectTransform>();
                rect.localScale = new Vector3(1, 1, 1);
                settext(bt.transform.Find("Text").gameObject.GetComponent<Text>(), af["game1rank" + i]);
                settext(bt.transform.Find("Text0").gameObject.GetComponent<Text>(), af["game1cost" + i]);
                //鼠标感应
                backBt = bt.gameObject.GetComponent<Button>();
                backBt.onClick.RemoveAllListeners();
                // bt is declared inside the loop, so each listener captures its own button and
                // passes its own rank.
                backBt.onClick.AddListener(delegate{
                    playse1("page","0",false);
                    gogame11(bt.name.Substring(9));
                });
            }
        }
        StartCoroutine(FadeIn(currobj,0.3f,string.Empty,0,0,false));
    }
    void disgame1rank()
    {
        StartCoroutine(FadeOut(GameObject.Find("ui_selectrank"),0.3f,"intoroom3",0,0,true));
    }
    void gogame11(string num)
    {
        // temprank is stored before the money check, so it keeps the chosen rank even when the
        // purchase is refused.
        tf["temprank"] = num;
        //检查金钱
        int money1 = strtonum(af["game1cost" + num]);
        int money2 = strtonum(sf["money"]);
        // For example, with a cost of 500 and money of 300, the alert shows and nothing is
        // deducted or sent.
        if (money2 < money1)
        {
            showalert(af["nomoney"], string.Empty, false, false);//没钱
            return;
        }
        // Money is deducted before the server call in gogame12, and the call only receives the rank and
        // character.
        sf["money"] = numtostr(money2 - money1);
        changemoney();
        // Turns on the Image child of the row that was bought, which is found through the name set
        // in gogame10.
        GameObject.Find("ui_selectrank").transform.Find("Image/scrollrect/content/" + "ui_itembt" + num + "/Image").gameObject.SetActive(true);
        // The JSON is built by concatenation with both values unquoted, so both must be numeric
        // strings. For example, temprank "7" and tempnum "2" give {"temprank":7,"tempnum":2}.
        tf["tempitem"] = "{\"temprank\":" + tf["temprank"] + ",\"tempnum\":" + tf["tempnum"] + "}";
        gogame12();
    }
    void gogame12()
    {
        // gogame13, this method's own name and error_to_start are the follow-up step names handed
        // to getpost.
        StartCoroutine(getpost("gogame1.php", true, "gogame13", "gogame12","error_to_start",string.Empty,tf["tempitem"],false));
    }
    void gogame13()
    {
        // Music is stopped before the panel fades out toward readevent1.
        stopbgm();
        StartCoroutine(FadeOut(GameObject.Find("ui_selectrank"), 0.3f, "readevent1", 0, 0, true));
    }


    void showgame1()
    {
        // The trophy call comes before the first-play check, so it runs on every entry.
        gettro("6");
        // Any value other than "2" counts as a first play. tf["upsf"] names the entry for upsf
        // before it is called, and then the tutorial runs instead of going directly to showgame10.
        if (sf["firstgame1"] != "2")
        {
            tf["upsf"] = "firstgame1";
            upsf();
            showgame1tutor();
        }
        else
        {
            showgame10();
        }
    }
    void showgame1tutor()//教程
    {
        GameObject currobj = (GameObject)Instantiate(myload("ui/ui_game1tutor", typeof(GameObject)));
        currobj.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.localScale = new Vector3(1, 1, 1);
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        currobj.name = "ui_gametutor";
        float scaley = 1;
        // On screens at least twice as wide as tall (for example 2160×1080, which gives exactly
        // 2.0), the tutorial image is squashed vertically to 0.74.
        if (Camera.main.aspect >= 2)
        {
            scaley = 0.74f;
        }
        currobj.transform.Find("Image").localScale = new Vector3(1, scaley, 1);
        settext(currobj.transform.Find("Image1/Text").gameObject.GetComponent<Text>(), string.Empty);
        // t1 is the tutorial page counter. Pages run from "0" to "6", and showgame1tutor02 ends
        // the tutorial when the counter reaches "7".
        tf["t1"] = "0";
        StartCoroutine(FadeIn(currobj, 0.3f, "showgame1tutor0", 0, 0, false));
    }
    void showgame1tutor0()
    {
        GameObject onetext = GameObject.Find("ui_gametutor").transform.Find("Image1/Text").gameObject;
        // The page text fades in first. showgame1tutor01 then adds the tap overlay, so a tap
        // cannot skip a page before its text appears.
        settext(onetext.GetComponent<Text>(), af["game1tutor" + tf["t1"]]);
        StartCoroutine(FadeIn(onetext, 0.3f, "showgame1tutor01", 0, 0, false));
        // Page 0 shows no tip. Each later page hides the previous tip and shows the next one, so
        // only one of tip1 to tip5 is visible at a time. Page 6 hides tip5 and fades in tip6 with
        // af["item1"] as its label.
        if (tf["t1"] == "1")
        {
            GameObject.Find("ui_gametutor").transform.Find("Image/tip1").gameObject.SetActive(true);
        }
        if (tf["t1"] == "2")
        {
            GameObject.Find("ui_gametutor").transform.Find("Image/tip1").gameObject.SetActive(false);
            GameObject.Find("ui_gametutor").transform.Find("Image/tip2").gameObject.SetActive(true);
        }
        if (tf["t1"] == "3")
        {
            GameObject.Find("ui_gametutor").transform.Find("Image/tip2").gameObject.SetActive(false);
            GameObject.Find("ui_gametutor").transform.Find("Image/tip3").gameObject.SetActive(true);
        }
        if (tf["t1"] == "4")
        {
            GameObject.Find("ui_gametutor").transform.Find("Image/tip3").gameObject.SetActive(false);
            GameObject.Find("ui_gametutor").transform.Find("Image/tip4").gameObject.SetActive(true);
        }
        if (tf["t1"] == "5")
        {
            GameObject.Find("ui_gametutor").transform.Find("Image/tip4").gameObject.SetActive(false);
            GameObject.Find("ui_gametutor").transform.Find("Image/tip5").gameObject.SetActive(true);
        }
        if (tf["t1"] == "6")
        {
            GameObject.Find("ui_gametutor").transform.Find("Image/tip5").gameObject.SetActive(false);
            GameObject itempt = GameObject.Find("ui_gametutor").transform.Find("Image/tip6").gameObject;
            settext(itempt.transform.Find("Text").gameObject.GetComponent<Text>(), af["item1"]);
            StartCoroutine(FadeIn(itempt, 0.3f, string.Empty, 0, 0, false));
        }
    }
    void showgame1tutor01()
    {
        // A full-screen button is created for each page, and one tap on it moves to the next page.
        GameObject currobj = (GameObject)Instantiate(myload("ui/screentouch", typeof(GameObject)));
        currobj.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector3(0, 0, 0);
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        currobj.transform.localPosition = new Vector3(1, 1, 1);
        currobj.transform.localScale = new Vector3(1, 1, 1);
        currobj.name = "screentouch";
        Button bt = currobj.GetComponent<Button>();
        bt.onClick.AddListener(delegate{showgame1tutor02();});
    }
    void showgame1tutor02()
    {
        // The overlay is removed first, and showgame1tutor01 creates a new one once the next page
        // has faded in.
        Destroy(GameObject.Find("screentouch"));
        GameObject onetext = GameObject.Find("ui_gametutor").transform.Find("Image1/Text").gameObject;
        // The counter round-trips through int, so "6" becomes "7". That closes the whole tutorial
        // and goes on to showgame10 instead of fading to another page.
        tf["t1"] = numtostr(strtonum(tf["t1"]) + 1);
        if (tf["t1"] == "7")
        {
            StartCoroutine(FadeOut(GameObject.Find("ui_gametutor"), 0.3f, "showgame10", 0, 0, true));
            return;
        }
        StartCoroutine(FadeOut(onetext, 0.3f, "showgame1tutor0", 0, 0, false));
    }
    void showgame10()
    {
        // tempuseitem is reset on every run. Only showgame1useitem sets it to "1", and gameover4
        // reads it to double the experience. The choice is offered only when item3_1 is positive.
        sf["tempuseitem"] = "0";
        if (strtonum(sf["item3_1"]) > 0)
        {
            showchoose(af["ui_game1_useitem"],"showgame1useitem","showgame101",true);
        }
        else
        {
            showgame101();
        }
    }
    void showgame1useitem()
    {
        sf["tempuseitem"] = "1";
        showgame101();
    }
    void showgame101()
    {
        playbgm("bgm5");
        gametouch = 0;
        // game1list gets three false cells before and after the gamel entries, so gamel<k> lands
        // at index 3+k. With gameln = 5, Count is 11.
        game1list.Clear();
        //最左边3个没有
        int n = strtonum(sf["gameln"]);
        for (int i = 0; i < 3; i++)
        {
            game1list.Add(false);
        }
        for (int i = 0; i < n; i++)
        {
            if (sf["gamel" + i] == "1")
            {
                game1list.Add(true);
            }
            else
            {
                game1list.Add(false);
            }
        }
        //最右边3个没有
        for (int i = 0; i < 3; i++)
        {
            game1list.Add(false);
        }
        // From here n includes the six padding cells, and that count is shown as the total in
        // "0/n".
        n = game1list.Count;
        GameObject currobj = (GameObject)Instantiate(myload("ui/ui_game1", typeof(GameObject)));

        currobj.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.localScale = new Vector3(1, 1, 1);
        rect.localPosition = new Vector3(0, 0, 0);
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        currobj.name = "ui_game1";
        float scaley = 1;
        if (Camera.main.aspect >= 2)
        {
            scaley = 0.9f;
        }
        currobj.transform.Find("bg").localScale = new Vector3(1, scaley, 1);
        GameObject bg = currobj.transform.Find("bg/mask1/bg2").gameObject;
        rect = bg.GetComponent<RectTransform>();
        // The strip width grows by 66 units per cell. With n = 11, it is 161 + 66×23 + 196 = 1875.
        rect.sizeDelta = new Vector2(161 + 66 * (12 + n) + 196, 803);
        rect.localPosition = new Vector3(-1563, -8, 0);
        settext(currobj.transform.Find("bg/num").gameObject.GetComponent<Text>(), "0/" + n);
        settext(currobj.transform.Find("bar/Text").gameObject.GetComponent<Text>(), af["ui_game1_t1"]);
        settext(currobj.transform.Find("Button/Text").gameObject.GetComponent<Text>(), af["ui_game_skip"]);
        currobj.transform.Find("bar/Image/Image").gameObject.GetComponent<Image>().fillAmount = 0;
        // The strip starts at x = -1563. showgame12 only ever moves it to the right from here.
        rect.anchoredPosition = new Vector3(-1563, -8, 0);

        //按钮
        Button bt = currobj.transform.Find("Button").gameObject.GetComponent<Button>();
        bt.onClick.RemoveAllListeners();
        bt.onClick.AddListener(delegate{
            skipgame1();
        });

        // Button0 is the tap area. Each tap is judged by touch0 from the current value of addt.
        bt = currobj.transform.Find("Button0").gameObject.GetComponent<Button>();
        bt.onClick.RemoveAllListeners();
        bt.onClick.AddListener(delegate{
            touch0();
        });


        // noskip must be true before the strip starts moving. skipgame1 clears it, and that ends
        // whichever showgame12 loop is running.
        noskip = true;
        StartCoroutine(FadeIn(currobj, 0.6f, "showgame11", 0, 0, false));
    }
    void skipgame1()
    {
        mylog("skipgame1");
        noskip = false;
    }
    void showgame11()
    {
        // tempn counts spawned cells and is reset only here, so the play pass keeps numbering from
        // where the intro pass stopped.
        tempn = 0;
        StartCoroutine(showgame12(1));
    }
    IEnumerator showgame12(int state)//1:表示开始 0:表示结束
    {
        mylog("showgame12");
        mylog(game1list.Count);
        GameObject currobj = GameObject.Find("ui_game1");
        GameObject bg = currobj.transform.Find("bg/mask1/bg2").gameObject;
        RectTransform rect = bg.GetComponent<RectTransform>();
        // px starts at a full cell (66), so on the first frame the check and the first cell spawn
        // happen at once.
        float dx = 0, px = 66;
        int lines = game1list.Count;
        if (state == 1)
        {
            dx = -697;
        }
        else if (state == 0)
        {
            // With a strip width of 1875, the play pass runs to -1563 + 1875 - 166 = 146.
            dx = (-1563 + rect.sizeDelta.x) - 166;
        }
        game1ontouch = 1;
        bool cancheck = true;
        // noskip going false (skip button) ends the loop at once. For state 1 this jumps straight
        // to game over instead of starting the play pass.
        while (dx > rect.anchoredPosition.x && noskip)
        {
            // The strip moves 66 units per 0.4 s (165 units per second). The new x is clamped to
            // the target, so the loop ends exactly on it.
            float width = Time.deltaTime / 0.4f * 66;
            px += width;
            float itempx = rect.anchoredPosition.x + width;
            if (itempx > dx)
            {
                itempx = dx;
            }
            rect.anchoredPosition = new Vector2(itempx, rect.anchoredPosition.y);
            if (state == 0)
            {
                GameObject bg1 = currobj.transform.Find("bg/mask2/Image2").gameObject;
                RectTransform rect1 = bg1.GetComponent<RectTransform>();
                // During the play pass, the mask2/Image2 bar widens by the same amount the strip
                // moves.
                rect1.sizeDelta = new Vector2(rect1.sizeDelta.x + width, rect1.sizeDelta.y);
            }
            // The hit window for each 66-unit cell is decided once, when px passes 38. cancheck keeps
            // the check from firing again until the next cell starts (px reaches 66).
            if (px >= 38 && cancheck)
            {
                cancheck = false;
                if (state == 0)
                {
                    // The cast applies to the sum before integer division. For example, x = -400
                    // gives 297/66 = 4, so cell 2. No cell is judged until x reaches -565, because
                    // (-565 + 697) / 66 = 2 and 2 - 2 = 0.
                    int l = (int)(itempx + 697) / 66 - 2;//在第几行
                    if (l >= 0 && l < lines)
                    {
                        int l2 = l + 1;
                        if (l2 <= lines)
                        {
                            settext(currobj.transform.Find("bg/num").gameObject.GetComponent<Text>(), l2 + "/" + lines);
                            // addt is 1 when the cell is marked, 0 when a neighbour is marked, and
                            // 2 otherwise. touch0 therefore rewards a tap on a marked cell,
                            // ignores a tap next to one, and penalises any other tap.
                            if (game1list[l] == true)
                            {
                                addt = 1;
                            }
                            else
                            {
                                if (l + 1 < game1list.Count && game1list[l + 1] == true)
                                {
                                    addt = 0;
                                }
                                else if (l > 0 && game1list[l - 1] == true)
                                {
                                    addt = 0;
                                }
                                else
                                {
                                    addt = 2;
                                }
                            }
                        }
                    }
                }
                else if (state == 1)
                {
                    // During the intro pass taps are disarmed, so touch0 does nothing.
                    addt = 0;
                }
            }
            if (px >= 66)
            {
                cancheck = true;
                // Subtracting 66 keeps the remainder for the next cell. At most one cell is
                // spawned per frame.
                px -= 66;
                if (tempn < lines + 9)
                {
                    GameObject bg1 = (GameObject)Instantiate(myload("ui/ui_game1_bg3", typeof(GameObject)));
                    bg1.transform.SetParent(bg.transform);
                    RectTransform rect2 = bg1.GetComponent<RectTransform>();
                    rect2.localScale = new Vector3(1, 1, 1);
                    rect2.localPosition = new Vector3(0, 0, 0);
                    // Each new cell is placed 66 units further left, so it scrolls into view as
                    // the strip moves right. Spawning stops after lines + 9 cells.
                    rect2.anchoredPosition = new Vector2(-172 - 66 * tempn, 8);
                    if (tempn < 3)
                    {
                        Destroy(bg1.transform.Find("Image").gameObject);
                    }
                    else if (tempn < 3 + lines)
                    {
                        Image img = bg1.transform.Find("Image").gameObject.GetComponent<Image>();
                        // The float range cast to int gives 1 to 19, or 20 in the rare case that
                        // Random.Range returns its inclusive maximum.
                        img.sprite = (Sprite)myload("ui/ui_game1_t" + (int)Random.Range(1f, 20f), typeof(Sprite));
                        if (game1list[tempn - 3] == true)
                        {
                            img.color = new Color32(189, 54, 54, 255);
                        }
                        else
                        {
                            img.color = new Color32(56, 45, 45, 255);
                        }
                    }
                    else
                    {
                        Destroy(bg1.transform.Find("Image").gameObject);
                    }
                }
                tempn++;
            }
            yield return null;
        }
        // addt is cleared in both branches, so a late tap scores nothing. Only an intro pass that
        // was not skipped leads on to the play pass. A finished play pass and a skip both end in
        // game1over.
        if (state == 1 && noskip)
        {
            addt = 0;
            StartCoroutine(FadeIn(currobj.transform.Find("bg/mask2").gameObject, 1, "showgame13", 0, 0, false));
        }
        else
        {
            addt = 0;
            StartCoroutine(FadeOut(currobj.transform.Find("bg/mask2").gameObject, 0.3f, "game1over", 0, 0, true));
        }
    }
    void showgame13()
    {
        // p1 is shown before the play pass starts moving the strip.
        GameObject.Find("ui_game1").transform.Find("bg/mask2/p1").gameObject.SetActive(true);
        StartCoroutine(showgame12(0));
    }
    void touch0()
    {
        // Each reward or penalty coroutine clears addt at once, so one armed cell scores at most
        // one tap.
        if (addt == 0)
        {
            return;
        }
        if (addt == 1)
        {
            StartCoroutine(addtouch());
        }
        else
        {
            StartCoroutine(subtouch());
        }
    }
    IEnumerator addtouch()
    {
        mylog("addtouch");
        playse1("win","0",false);
        GameObject currobj = GameObject.Find("ui_game1");
        currobj.transform.Find("bg/mask2/Image").gameObject.GetComponent<Animator>().Play("game1p2", -1, 0f);
        addt = 0;
        GameObject p1 = currobj.transform.Find("bg/game1p").gameObject;
        p1.transform.Find("Sparks").gameObject.GetComponent<ParticleSystem>().Play();
        p1.transform.Find("Sparks1").gameObject.GetComponent<ParticleSystem>().Play();
        p1.transform.Find("Sparks2").gameObject.GetComponent<ParticleSystem>().Play();
        // A hit adds 2 and a miss takes away 1. The bar target is gametouch / (game1max × 2). For
        // example, game1max = 10 and gametouch = 6 give 0.3.
        gametouch = gametouch + 2;
        //更新slider游标
        float mw = strtonumf(af["game1max" + tf["temprank"]]) * 2;
        float msw = gametouch / mw;
        if (msw > 1)
        {
            msw = 1;
        }
        if (msw < 0)
        {
            msw = 0;
        }
        Image img1 = currobj.transform.Find("bar/Image/Image").gameObject.GetComponent<Image>();
        // The fill moves 0.01 per frame until it reaches the clamped target.
        while (img1.fillAmount < msw)
        {
            img1.fillAmount = img1.fillAmount + 0.01f;
            if (img1.fillAmount > msw)
            {
                img1.fillAmount = msw;
            }
            yield return null;
        }
    }
    IEnumerator subtouch()
    {
        mylog("subtouch");
        playse1("duang","0",false);
        // gametouch can drop below zero. The bar target is clamped to 0, but the score itself is
        // not.
        gametouch = gametouch - 1;
        addt = 0;
        GameObject currobj = GameObject.Find("ui_game1");
        //更新slider游标
        float mw = strtonumf(af["game1max" + tf["temprank"]]) * 2;
        float msw = gametouch / mw;
        if (msw > 1)
        {
            msw = 1;
        }
        if (msw < 0)
        {
            msw = 0;
        }
        Image img1 = currobj.transform.Find("bar/Image/Image").gameObject.GetComponent<Image>();
        while (img1.fillAmount > msw)
        {
            img1.fillAmount = img1.fillAmount - 0.01f;
            if (img1.fillAmount < msw)
            {
                img1.fillAmount = msw;
            }
            yield return null;
        }
    }


    void game1over()
    {
        gameover1("1");
    }
    void gameover1(string type)
    {
        // tf["type"] tells gameover2 and gameover4 which stats, texts and tables to use.
        tf["type"] = type;
        mylog("gameover1");
        stopbgm();
        // The grade uses the same doubled maximum as the bar. For example, a maximum of 20 gives
        // thresholds of about 6.67 and 13.33, so a score of 15 gives grade 2.
        int gamemax = strtonum(af["game" + type + "max" + tf["temprank"]]) * 2;
        int gamec = regamec(gametouch, gamemax);//评比
        // A non-empty sf["gamec"] replaces the computed grade. That grade also selects which
        // ui_gameend prefab is loaded.
        if (sf["gamec"] != string.Empty)
        {
            gamec = strtonum(sf["gamec"]);
        }
        GameObject currobj = (GameObject)Instantiate(myload("ui/ui_gameend" + gamec, typeof(GameObject)));
        currobj.transform.SetParent(myui.transform);
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.localScale = new Vector3(1, 1, 1);
        rect.anchoredPosition = new Vector2(0, 0);
        currobj.name = "ui_gameend";
        //写分数
        string te = af["ui_game" + type + "_over" + gamec];
        // The grade text is split into four single characters, so it needs at least four
        // characters or Substring throws.
        settext(currobj.transform.Find("Text0").gameObject.GetComponent<Text>(), te.Substring(0, 1));
        settext(currobj.transform.Find("Text1").gameObject.GetComponent<Text>(), te.Substring(1, 1));
        settext(currobj.transform.Find("Text2").gameObject.GetComponent<Text>(), te.Substring(2, 1));
        settext(currobj.transform.Find("Text3").gameObject.GetComponent<Text>(), te.Substring(3, 1));
        StartCoroutine(waittime0(1.5f, "gameover2"));
        //设置成就 高分回合
        if (gamec == 3)
        {
            if (type == "1")
            {
                gettro("8");
            }
            else if (type == "2")
            {
                gettro("9");
            }
        }
    }
    void gameover2()//赋值
    {
        mylog("game1over2");
        GameObject currobj = (GameObject)Instantiate(myload("ui/ui_game1end", typeof(GameObject)));
        currobj.transform.SetParent(myui.transform);
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.localScale = new Vector3(1, 1, 1);
        rect.anchoredPosition = new Vector2(0, 0);
        currobj.name = "ui_game1end";
        settext(currobj.transform.Find("Image/Text").gameObject.GetComponent<Text>(), af["tag" + tf["type"]]);
        // Type "2" shows the _commu value and every other type shows _fame. The bar is that type's
        // exp divided by reexp of the shown level.
        string te1 = sf["cha" + tf["tempnum"] + "_fame"];
        if (tf["type"] == "2")
        {
            te1 = sf["cha" + tf["tempnum"] + "_commu"];
        }
        settext(currobj.transform.Find("Image/Text1").gameObject.GetComponent<Text>(), te1);
        currobj.transform.Find("Image/Image/Image").gameObject.GetComponent<Image>().fillAmount = (float)strtonum(sf["cha" + tf["tempnum"] + "_game" + tf["type"] + "exp"]) / reexp(strtonum(te1));
        StartCoroutine(FadeIn(currobj, 0.3f, "gameover3", 0, 0, false));


    }
    int regamec(int num,int max)
    {
        // num is compared against thirds of max. For example, with max = 9, 2 gives 0, 4 gives 1,
        // 7 gives 2 and 9 gives 3. When max is 0, any score of zero or more gives 3.
        float third = max / 3f;
        float twothirds = third * 2;
        if (num < third)
        {
            return 0;
        }
        else if (num < twothirds)
        {
            return 1;
        }
        else if (num < max)
        {
            return 2;
        }
        else if (num >= max)
        {
            return 3;
        }
        return 0;
    }
    void gameover3()
    {
        mylog("gameover3");
        StartCoroutine(gameover4());
    }
    IEnumerator gameover4()
    {
        string te1 = sf["cha" + tf["tempnum"] + "_fame"];
        if (tf["type"] == "2")
        {
            te1 = sf["cha" + tf["tempnum"] + "_commu"];
        }

        GameObject currobj = (GameObject)Instantiate(myload("ui/ui_blankbt", typeof(GameObject)));
        currobj.transform.SetParent(myui.transform);
        RectTransform rect = currobj.GetComponent<RectTransform>();
        rect.localScale = new Vector3(1, 1, 1);
        rect.localPosition = new Vector3(0, 0, 0);
        rect.offsetMax = new Vector2(0, 0);
        rect.offsetMin = new Vector2(0, 0);
        currobj.name = "ui_blankbt";
        Button bt = currobj.GetComponent<Button>();
        int level = strtonum(te1);
        // Experience is counted only below level 999. At 999 or above the method goes straight to
        // saving temptouch and arming the close tap.
        if (level < 999)
        {
            int gamemax = strtonum(af["game" + tf["type"] + "max" + tf["temprank"]]) * 2;
            int gamec = regamec(gametouch, gamemax);//评比
            float xi = strtonumf(af["gamecoe"]);
            // The gain is gametouch × rank exp × gamecoe × the grade factor, truncated to int. A
            // score of zero or less skips the count-up.
            int addnum = (int)(gametouch * strtonumf(af["game" + tf["type"] + "exp" + tf["temprank"]]) * xi * strtonumf(af["gamec" + gamec]));
            if (sf["tempuseitem"] == "1")
            {
                addnum *= 2;
            }
            Image img = GameObject.Find("ui_game1end").transform.Find("Image/Image/Image").gameObject.GetComponent<Image>();
            int nexp = strtonum(sf["cha" + tf["tempnum"] + "_game" + tf["type"] + "exp"]);
            playse1("bell","0",true);
            // A tap on the blank button clears wait. After that no yields run, so the rest of the
            // count-up finishes in one frame, and the listener removes itself.
            wait = true;
            bt.onClick.RemoveAllListeners();
            bt.onClick.AddListener(delegate {
                wait = false;
                bt.onClick.RemoveAllListeners();
            });
            while (addnum > 0)
            {
                int needc = reexp(level);
                // Each step moves a tenth of the level's requirement, with a minimum of 1. If
                // addnum goes negative, the extra is taken back from nexp. For example, with needc
                // = 100 and addnum = 25, the steps are 10, 10 and then 5.
                int addc = needc/10;
                if (addc < 1)
                {
                    addc = 1;
                }
                addnum = addnum - addc;
                nexp = nexp + addc;
                if (addnum < 0)
                {
                    nexp = nexp + addnum;
                }
                float expp = ((float)nexp / needc);
                if (expp > 1)
                {
                    expp = 1;
                }
                img.fillAmount = expp;
                if (wait)
                {
                    yield return null;
                }
                // A level-up needs nexp strictly above needc. The excess goes back into addnum
                // before nexp resets to 0, and the loop stops at level 999.
                if (nexp > needc)
                {
                    addnum = addnum + nexp - needc;
                    level++;
                    settext(GameObject.Find("ui_game1end").transform.Find("Image/Text1").gameObject.GetComponent<Text>(), numtostr(level));
                    nexp = 0;
                    if (level >= 999)
                    {
                        break;
                    }
                }
                if (wait)
                {
                    yield return null;
                }
                
            }
            stopse1();
        }
        // Within this method the counted level and exp reach only the UI. The value stored here is
        // temptouch.
        sf["temptouch"] = numtostr(gametouch);
        bt.onClick.RemoveAllListeners();
        // The count-up listener is replaced, so the next tap on the blank button leaves the
        // results.
        bt.onClick.AddListener(delegate {
            disgameover();
            bt.onClick.RemoveAllListeners();
        });
    }
    void disgameover()
    {
        // The black overlay is instantiated without a parent. That keeps it outside myui, which
        // disgameover0 clears.
        GameObject blackobj = (GameObject)Instantiate(myload("ui/ui_topblack", typeof(GameObject)));
        blackobj.name = "ui_topblack";//ui_topblack
        blackobj.transform.localPosition = new Vector3(0, 0, 0);
        blackobj.transform.localScale = new Vector3(1, 1, 1);
        StartCoroutine(FadeIn(blackobj.transform.Find("ui_black").gameObject, 1, "disgameover0", 0, 0, false));
    }
    void disgameover0()
    {
        tf["bg"]=string.Empty;
        //清空ui和事件
        for (int i = 0; i < myui.transform.childCount; i++)
        {
            Destroy(myui.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Destroy(this.transform.GetChild(i).gameObject);
        }
        Destroy(GameObject.Find("ui_topblack"));
        addtime();
    }
    void gogame2()
    {
        // The top bar fades out toward gogame20 while disroomsys runs with an empty argument.
        StartCoroutine(FadeOut(GameObject.Find("ui_top"), 0.3f, "gogame20", 0, 142, true));
        disroomsys(string.Empty);
    }

}
