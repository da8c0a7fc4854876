/*
 * Turns script text into a list of lines and runs them one at a time, and provides the list-menu,
 * height-text and fade helpers that the script commands use. readks fills the static myarr with
 * lines. jumpscript and readscript then step through myarr with readscript0, which executes one
 * line and advances spritenum. A command that waits on a fade or on input returns false and passes
 * "readscript" to a coroutine. That coroutine captures scriptnum when it starts and calls
 * readscript with it when it ends, so a callback from before a later jump is ignored. The lines
 * also read and write the shared sf, tf and af dictionaries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public partial class gamestart:MonoBehaviour{
    
    //start
    void showlistbt(List<string> tempt,List<string> tempd,bool bt1=false,string disfunc="",int num=0){
        // Builds a full-screen backdrop named ui_blankbt holding one button per entry of tempt,
        // after removing any earlier backdrop. tempd needs at least as many entries as tempt,
        // because clicking button i sends tempd[i] as a message. bt1 selects the alternate button
        // prefab, and num shifts the whole column sideways.
        if(GameObject.Find("ui_blankbt")){
            Destroy(GameObject.Find("ui_blankbt"));
        }
        // Zeroing offsetMin and offsetMax after parenting to myui stretches the backdrop over its
        // parent.
        GameObject clone0=Instantiate(myload("ui/ui_blankbt",typeof(GameObject))) as GameObject;
        clone0.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform rect0=clone0.GetComponent<RectTransform>();
        rect0.localScale=new Vector3(1,1,1);
        rect0.localPosition=new Vector3(0,0,0);
        rect0.anchoredPosition=new Vector2(0,0);
        rect0.offsetMax=new Vector2(0,0);
        rect0.offsetMin=new Vector2(0,0);
        clone0.name="ui_blankbt";
        Button bt0=clone0.GetComponent<Button>();
        bt0.onClick.RemoveAllListeners(); 
        // Clicking the backdrop itself runs disblankbt, or sends disfunc through SendMessage when
        // disfunc is given.
        if(disfunc==string.Empty){
            bt0.onClick.AddListener(() => {
                disblankbt();
            });
        }else{
            bt0.onClick.AddListener(() => {
                SendMessage(disfunc);
            });
        }
        // num 1 to 4 picks one of four fixed horizontal offsets; any other value leaves the list
        // at offset 0.
        int temppx=0;
        if(num==1){
            temppx=-788;
        }else if(num==2){
            temppx=-400;
        }else if(num==3){
            temppx=-14;
        }else if(num==4){
            temppx=373;
        }
        // Buttons step 35 right and 150 down per entry, and px and py center that staircase.
        // Example with 3 entries and num 0: alwidth 370 and alheight 450 give px 35 and py 175, so
        // the buttons sit at (35,175), (70,25) and (105,-125). With no entries the backdrop still
        // appears, empty.
        int mynumf=tempt.Count;
        float alwidth=300+(mynumf-1)*35;
        float alheight=150*mynumf;
        float px=-(150-alwidth/2)+temppx;
        float py=-(50-alheight/2);
        for(int i=0;i<mynumf;i++){
            string mypath="ui/ui_listbt";
            if(bt1){
                mypath="ui/ui_listbt1";
            }
            GameObject clone=Instantiate(myload(mypath,typeof(GameObject))) as GameObject;
            clone.transform.SetParent(clone0.transform);
            RectTransform rect=clone.GetComponent<RectTransform>();
            rect.localScale=new Vector3(1,1,1);
            rect.anchoredPosition=new Vector2(px+35*i,py-150*i);
            // The name must stay "ui_listbt" plus the loop index, because the click handler below
            // parses the index out of it to pick the matching entry of tempd.
            clone.name="ui_listbt"+i;
            settext(clone.transform.Find("Text").gameObject.GetComponent<Text>(),tempt[i]);
            Button bt=clone.GetComponent<Button>();
            bt.onClick.RemoveAllListeners(); 
            bt.onClick.AddListener(() => {
                playse1("page","0",false);
                // Each button's index is read back from its own name: "ui_listbt" is 9 characters,
                // so Substring(9) yields the digits appended above. Renaming the prefix
                // shifts this offset and picks the wrong target.
                SendMessage(tempd[strtonum(clone.name.Substring(9))]);
            });
        }
        // The CanvasGroup fade covers the child buttons too, and FadeIn keeps them unclickable
        // until the 0.3 s fade ends.
        StartCoroutine(FadeIn(clone0,0.3f,string.Empty));
    }
    /// <summary>
    /// FadeOut destroys the backdrop after fading because distit defaults to true.
    /// </summary>
    void disblankbt(){
        if(GameObject.Find("ui_blankbt")){
            StartCoroutine(FadeOut(GameObject.Find("ui_blankbt"),0.3f,string.Empty));
        }
    }
    /// <summary>
    /// Turns a stored height value into text in 尺 of 30 cm with one tenth digit, followed by
    /// centimeters. Each input unit adds 20 cm, and an input of -2.7 maps to 160 cm. Example: an
    /// input parsed as 0 gives (int)(2.7*20)+160 = 214 cm, and 214/30 = 7.13, so num4 is 7, num5 is
    /// 1 and the result is "7尺1(214cm)".
    /// </summary>
    string reheight(string nums){
        //將身長代換成類似真實身高尺寸
        float num1 = strtonumf(nums);
        int num2 = (int)((num1 + 2.7) * 20d)+160;
        float num3 = num2 / 30f;
        int num4 = (int)num3;
        int num5 = (int)((num3 - num4) * 10f);
        string str = num4 + "尺" + num5 + "(" + num2 + "cm)";
        // When num2 is a multiple of 30, such as 180, num5 is 0 and the digit is left out, giving
        // "6尺(180cm)".
        if (num5 == 0){
            str = num4 + "尺" + "(" + num2 + "cm)";
        }  
        return str;
    }

    //event
    void upsf(){
        // Starts the getpost coroutine for upsf.php with "upsf" and "error_to_start" as name
        // arguments and tf["upsf"] as the last argument; what each argument does is decided inside
        // getpost.
        StartCoroutine(getpost("upsf.php",true,string.Empty,"upsf","error_to_start",string.Empty,tf["upsf"]));
        
    }
    void desf(){
        // Same call shape as upsf, for desf.php with tf["desf"].
        StartCoroutine(getpost("desf.php",true,string.Empty,"desf","error_to_start",string.Empty,tf["desf"]));

    }
    /// <summary>
    /// Loads the script stored in sf["event1"] and runs it from the first line, because an empty
    /// target makes jumpscript start at index 0.
    /// </summary>
    void readevent1(){
        readks(sf["event1"]);
        jumpscript(string.Empty);
    }
    //kassage
    public static void readks(string content){
        // Splits script text into trimmed, non-empty lines in the static myarr and resets
        // spritenum so reading restarts at 0. A command token starts at "[" and ends before "]",
        // so it keeps its "[" but loses its "]". Plain text ends at a newline or at the next "[".
        // Example: "[bg storage=a]hello\n" yields "[bg storage=a" and "hello".
        mylog("readks_");
        int len=content.Length;
        string str=content;
        int num=0;
        int lastnum=0;

        // issha and isshb are toggled by double and single quotes; while either is set, "[", "]"
        // and newline do not split. isch does the same for parentheses, but it is a plain flag, so
        // the first ")" clears it even inside nested parentheses.
        bool issha=false;
        bool isshb=false;
        bool isch=false;
        bool iscp=false;
        Dictionary<int,string> tmp=new Dictionary<int,string>();
        for(int i=0;i<len;i++){
            if(i>=str.Length){
                break;
            }
            string s=str.Substring(i,1);
            if(s=="\""){
                if(issha){
                    issha=false;
                }else{
                    issha=true;
                }
            }else if(s=="'"){
                if(isshb){
                    isshb=false;
                }else{
                    isshb=true;
                }
            }else if(s=="("){
                isch=true;
            }else if(s==")"){
                isch=false;
            }
            // A ";" starts a comment that runs to the end of the line. At that newline lastnum
            // jumps past it, so everything from the start of the current token up to the newline
            // is dropped.
            if(s==";"){
                iscp=true;
            }
            if(s=="\n" && iscp){
                iscp=false;
                lastnum=i+1;
            }
            // Outside quotes, parentheses and comments, a "]" or newline closes the current token
            // without the delimiter. When nothing has accumulated since lastnum, only lastnum
            // moves forward, so back-to-back delimiters create no empty entries.
            if(((s=="]")||(s=="\n"))&&(!issha)&&(!isshb)&&(!iscp)&&(!isch)){                
                if(lastnum>=i){
                    lastnum=i+1;
                }else{
                    tmp[num]=str.Substring(lastnum,i-lastnum);
                    num++;
                    lastnum=i+1;
                }
            }else if ((s=="[")&&(!issha)&&(!isshb)&&(!iscp)&&(!isch)){
                if(lastnum>=i){
                    lastnum=i;
                }else{
                    tmp[num]=str.Substring(lastnum,i-lastnum);
                    num++;
                    lastnum=i;
                }
            }else if(s=="\n" && lastnum<i){
                tmp[num]=str.Substring(lastnum,i-lastnum);
                num++;
                lastnum=i;
            }
        }
        // Text after the last delimiter is never stored, so a script's final line appears only if
        // it ends with "]" or a newline. The tmp keys run 0 to num-1 without gaps, which this loop
        // relies on.
        myarr.Clear();
        for(int i=0;i<num;i++){
            tmp[i]=tmp[i].Trim();
            if(tmp[i].Length>0){
                myarr.Add(tmp[i]);
            }
        }
        // spritenum is the index of the next line readscript0 will execute.
        spritenum=0;
    }
    void jumpscript(string target){
        // Bumping scriptnum invalidates every pending callback that captured the old value, so a
        // fade started before the jump will not resume reading afterwards.
        scriptnum++;
        mylog("jump_"+target);
        if (target != string.Empty){
            for (int i = 0; i < myarr.Count; i++)
            {
                if (myarr[i] == target){
                    spritenum = i;
                    readscript(scriptnum);
                    return;
                }
            }
        }
        spritenum=0;
        readscript(scriptnum);
    }
    /// <summary>
    /// Runs lines until readscript0 returns false, which happens when a command waits or myarr is
    /// used up. A num below scriptnum comes from a callback started before a later jump and is
    /// dropped.
    /// </summary>
    void readscript(int num){
        mylog("readscript"+num);
        if(num < scriptnum){
            return;
        }
        while (readscript0())
        {
            
        }
    }
    /// <summary>
    /// Executes myarr[spritenum] and advances spritenum first, so a command that stops the loop
    /// resumes on the following line. Returns true to go on immediately and false to stop the loop.
    /// </summary>
    bool readscript0()
    {
        if (!(spritenum <= myarr.Count - 1))
        {
            return false;
        }
        string str = myarr[spritenum];
        mylog(str);
        spritenum++;
        if (str.Length >= 1)
        {
            string str2 = str.Substring(0, 1);
            // Lines starting with "[" or "@" are commands. An "@" line reaches here as a whole
            // line, because readks ends it at the newline.
            if (str2 == "[" || str2 == "@")
            {
                if (str.Length >= 9)
                {
                    // Commands between [macro and [endmacro are skipped entirely. The Length >= 9
                    // and > 6 checks keep Substring from throwing on short commands.
                    if (str.Substring(0, 9) == "[endmacro" || str.Substring(0, 9) == "@endmacro")
                    {
                        // An "[endmacro" outside a macro falls through and runs as a command named
                        // endmacro, which matches nothing and is skipped.
                        if (onmacro)
                        {
                            onmacro = false;
                            return true;
                        }
                    }
                }
                // While onmacro is set, every command line except endmacro is skipped. Plain text
                // lines go through the other branch, so this check does not apply to them.
                if (onmacro)
                {
                    return true;
                }
                if (str.Length > 6)
                {
                    // The "[macro" line itself is consumed, and skipping starts with the line
                    // after it.
                    if (str.Substring(0, 6) == "[macro" || str.Substring(0, 6) == "@macro")
                    {
                        if (!onmacro)
                        {
                            onmacro = true;
                            return true;
                        }
                    }
                }
                // Drops the leading "[" or "@"; readks has already removed any closing "]".
                str = str.Substring(1);
                Dictionary<string, string> p = new Dictionary<string, string>();
                string comname = string.Empty;
                // Splits on runs of spaces or "=" that are followed by an even number of double
                // quotes, so separators inside quoted values do not split. The quote group always
                // takes part (empty when there are no quotes), so Split returns it after every token.
                string pattern = "[ =]+(?=((?:[^\"]*\"[^\"]*\")*)[^\"]*$)";
                // Example: "bg storage=bg1 time=1" splits into the even-index tokens "bg",
                // "storage", "bg1", "time" and "1". Quotes around a value stay part of the value.
                string[] arg0 = Regex.Split(str, pattern, RegexOptions.IgnoreCase);
                string sa = string.Empty;
                // The first non-empty token is the command name, and the rest pair up as key and
                // value. A key left without a value at the end is dropped, and a repeated key
                // keeps its last value.
                for (int i = 0; i < arg0.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        if (arg0[i] != string.Empty)
                        {
                            if (comname == string.Empty)
                            {
                                comname = arg0[i];
                            }
                            else if (sa == string.Empty)
                            {
                                sa = arg0[i];
                            }
                            else
                            {
                                p[sa] = arg0[i];
                                sa = string.Empty;
                            }
                        }

                    }
                }
                // Each branch below reads the keys it needs directly from p, so a missing required
                // key throws KeyNotFoundException. Optional keys get defaults before use.
                if (comname == "s")
                {
                    
                    // "s" only stops the loop; reading goes on when readscript or jumpscript is
                    // called again.
                    return false;
                }
                if (comname == "wait")
                {
                    StartCoroutine(waittime(strtonumf(p["time"])));
                    return false;
                }
                if (comname == "jump")
                {
                    // jumpscript runs the new position in a nested readscript loop, so this outer
                    // loop must stop by returning false.
                    jumpscript(p["target"]);
                    return false;
                }
                if (comname == "checknet")
                {
                    // checknet and playse1 decide for themselves whether reading continues.
                    return checknet();
                }
                if (comname == "playse")
                {
                    if (!p.ContainsKey("wait"))
                    {
                        p["wait"] = "0";
                    }
                    return playse1(p["storage"], p["wait"], false);
                }
                if (comname == "playbgm")
                {
                    playbgm(p["storage"]);
                    return true;
                }
                if (comname == "stopbgm")
                {
                    stopbgm();
                    return true;
                }
                // A select always offers exactly two choices, and text1, text2, target1 and
                // target2 are all required.
                if (comname == "select")
                {
                    List<string> ts = new List<string>
                    {
                        p["text1"],
                        p["text2"]
                    };
                    List<string> list = new List<string>
                    {
                        p["target1"],
                        p["target2"]
                    };
                    showselect(ts, list);
                    return false;
                }
                if (comname == "showstart")
                {
                    showstart();
                    return false;
                }
                if (comname == "shownameedit")
                {
                    shownameedit();
                    return false;
                }
                if (comname == "creat4cha")
                {
                    creat4cha(true);
                    return false;
                }
                // bg and showbg share the defaults x 0, y 0 and a 0.8 s fade time.
                if (comname == "bg" || comname == "showbg")
                {
                    if (!p.ContainsKey("x"))
                    {
                        p.Add("x", "0");
                    }
                    if (!p.ContainsKey("y"))
                    {
                        p.Add("y", "0");
                    }
                    if (!p.ContainsKey("time"))
                    {
                        p.Add("time", "0.8");
                    }
                    // bg1, bg2, bg7 and bg10 have "_1" variants, used when sf["time"] is "3" or
                    // the command has night=1. Example: storage=bg2 with sf["time"] equal to "3"
                    // loads bg2_1.
                    if (p["storage"]=="bg1" || p["storage"]=="bg2" || p["storage"]=="bg7" || p["storage"]=="bg10"){
                        if(sf["time"]=="3"){
                            p["storage"]=p["storage"]+"_1";
                        }else{
                            if(p.ContainsKey("night") && p["night"]=="1"){
                                p["storage"]=p["storage"]+"_1";
                            }
                        }
                    }
                    // With page=back the background goes to showbgback with no fade, and reading
                    // continues. Otherwise reading stops and "readscript" is handed to fadeinbg.
                    if (p.ContainsKey("page")){
                        if (p["page"] == "back"){
                            showbgback(p["storage"], strtonumf(p["x"]), strtonumf(p["y"]));
                            return true;
                        }
                    }
                        
                    StartCoroutine(fadeinbg(p["storage"], "readscript", strtonumf(p["time"]), strtonumf(p["x"]), strtonumf(p["y"])));
                    return false;
                }
                if (comname == "disbg")
                {
                    if (!p.ContainsKey("time"))
                    {
                        p.Add("time", "0.8");
                    }
                    // With page=back the back background is removed at once and reading continues.
                    // Otherwise reading stops during the fade-out coroutine.
                    if (p.ContainsKey("page"))
                    {
                        if (p["page"] == "back"){
                            disbgback();
                            return true;
                        }
                        
                    }

                    StartCoroutine(fadeoutbg("readscript", strtonumf(p["time"])));
                    return false;
                }
                if (comname == "showtalk")
                {
                    if (!p.ContainsKey("skip"))
                    {
                        p["skip"] = string.Empty;
                    }
                    showtalk(p["skip"]);
                    return false;
                }
                if (comname == "distalk")
                {
                    distalk();
                    return false;
                }
                if (comname == "showname")
                {
                    showname(p);
                    return false;
                }
                if (comname == "showname0")
                {
                    showname0(p);
                    return false;
                }
                if (comname == "disname")
                {
                    disname(true);
                    return false;
                }
                if (comname == "showfg")
                {
                    // showfg defaults to the fore page and move 0.
                    if (!p.ContainsKey("page"))
                    {
                        p.Add("page", "fore");
                    }
                    if (!p.ContainsKey("move"))
                    {
                        p.Add("move", "0");
                    }
                    StartCoroutine(showfg(p, "readscript"));
                    return false;
                }
                if (comname == "disfg")
                {
                    // disfg on the back page does nothing, and reading continues.
                    if (p.ContainsKey("page")){
                        if (p["page"] == "back"){
                            return true;
                        }
                    }
                    if (!p.ContainsKey("move"))
                    {
                        p.Add("move", "0");
                    }
                    StartCoroutine(disfg(p, "readscript"));
                    return false;
                }
                if (comname == "movefg")
                {
                    StartCoroutine(movefg(p, "readscript"));
                    return false;
                }
                // showblack has no effect here; reading simply continues.
                if (comname == "showblack")
                {
                    return true;
                }
                if (comname == "showchoose")
                {
                    showchoose(p["text"], p["tar1"], p["tar0"]);
                    return false;
                }
                if (comname == "tips")
                {
                    string text = string.Empty;
                    // tf["tempnum"] selects the current character inside sf keys; for example,
                    // tempnum "3" reads sf["cha3_name"]. A num other than "0" or "1" shows an
                    // empty alert text.
                    if (p["num"] == "0")
                    {
                        text = sf["cha" + tf["tempnum"] + "_name"] + af["tips0"];
                    }
                    else if (p["num"] == "1")
                    {
                        text = sf["cha" + tf["tempnum"] + "_name"] + af["tips1"];
                    }
                    showalert(text, "readscript");
                    return false;
                }
                if (comname == "showitem")
                {
                    showeitem(p["num"]);
                    return false;
                }
                if (comname == "endevent")
                {
                    if (!p.ContainsKey("func"))
                    {
                        // func and pass default to empty strings. Reading continues after endevent
                        // sends func only when pass is "true".
                        p["func"] = string.Empty;
                    }
                    if (!p.ContainsKey("pass"))
                    {
                        p["pass"] = string.Empty;
                    }
                    endevent(p["func"]);
                    if (p["pass"] == "true")
                    {
                        return true;
                    }
                    return false;
                }
                if (comname == "p")
                {
                    // "p" stops reading after chp, while "r" below runs chr and continues.
                    chp();
                    return false;
                }
                if (comname == "r")
                {
                    chr();
                    return true;
                }
                if (comname == "ftalk")
                {
                    if (!p.ContainsKey("wait"))
                    {
                        // ftalk's wait value defaults to "1".
                        p["wait"] = "1";
                    }
                    ftalk(p["text"], p["wait"]);
                    return false;
                }
                if (comname == "hnickname1")
                {
                    showch(af["hnickname1"]);
                    return true;
                }
                if (comname == "hnickname2")
                {
                    showch(sf["heroine_name"]);
                    return true;
                }
                if (comname == "hnickname")
                {
                    // The checks run in order, so friende1 "2" overrides the choice made for chara
                    // "12". Example: chara "12" with friende1 "2" shows heroine_name.
                    string text4 = af["hnickname1"];
                    if (sf["cha" + tf["tempnum"] + "_chara"] == "12")
                    {
                        text4 = af["hnickname2"];
                    }
                    if (sf["cha" + tf["tempnum"] + "friende1"] == "2")
                    {
                        text4 = sf["heroine_name"];
                    }
                    showch(text4);
                    return true;
                }
                if (comname == "cnickname1")
                {
                    showch(sf["cha" + tf["tempnum"] + "_namel"] + af["cnickname1"]);
                    return true;
                }
                if (comname == "cnickname")
                {
                    // The default is the character's _namel plus af["cnickname1"]. With friende1
                    // "2" it becomes _namef, or _namen when chara is 10 or more, and a
                    // one-character result gets af["cnicknamepre"] in front. chara 12 then
                    // overrides everything with _namen.
                    string text6 = sf["cha" + tf["tempnum"] + "_namel"] + af["cnickname1"];
                    if (sf["cha" + tf["tempnum"] + "friende1"] == "2")
                    {
                        text6 = sf["cha" + tf["tempnum"] + "_namef"];
                        if (strtonum(sf["cha" + tf["tempnum"] + "_chara"]) >= 10)
                        {
                            text6 = sf["cha" + tf["tempnum"] + "_namen"];
                        }
                        if (text6.Length == 1)
                        {
                            text6 = af["cnicknamepre"] + text6;
                        }
                    }
                    if (strtonum(sf["cha" + tf["tempnum"] + "_chara"]) == 12)
                    {
                        text6 = sf["cha" + tf["tempnum"] + "_namen"];
                    }
                    showch(text6);
                    return true;
                }
                if (comname == "cnickname2")
                {
                    showch(sf["cha" + tf["tempnum"] + "_namel"] + af["cnickname2"]);
                    return true;
                }
                if (comname == "tro")
                {
                    gettro(p["num"]);
                    return true;
                }
                if (comname == "checkmeet")
                {
                    // A meet count of 2 or more calls gettro with "39", and 9 or more calls it
                    // with "40" as well, so a count of 9 gets both.
                    int num3 = strtonum(sf["cha" + tf["tempnum"] + "_meet"]);
                    if (num3 >= 2)
                    {
                        gettro("39");
                    }
                    if (num3 >= 9)
                    {
                        gettro("40");
                    }
                    return true;
                }
                // Checked after all exact names. Any name starting with "cha" prints the
                // character field named by the rest, for the current tempnum.
                if (comname.StartsWith("cha"))
                {
                    // Example: command "cha_name" with tempnum "3" shows sf["cha3_name"]. This
                    // plain key is read first even for _ah2 and _op, so it must exist in sf before
                    // those branches replace the text.
                    string text9 = sf["cha" + tf["tempnum"] + comname.Substring(3)];

                    if (comname.Substring(3)=="_ah2")
                    {
                        // The af entry named "ah" plus the character's _ah1 value is a list
                        // separated by '、', and _ah2 is a zero-based index into it. An index past
                        // the end throws.
                        string[] text11=af["ah" + sf["cha" + tf["tempnum"] + "_ah1"]].Split('、');
                        text9 = text11[strtonum(sf["cha" + tf["tempnum"] + "_ah2"])];
                    }
                    if (comname.Substring(3)=="_op")
                    {
                        // _op shows the character's _opn value. When _type is "1", the _ah2 list
                        // entry is put in front of it.
                        text9 = sf["cha" + tf["tempnum"] + "_opn"];
                        if (sf["cha" + tf["tempnum"] + "_type"]=="1"){
                            string[] text11=af["ah" + sf["cha" + tf["tempnum"] + "_ah1"]].Split('、');
                            text9 = text11[strtonum(sf["cha" + tf["tempnum"] + "_ah2"])] + text9;
                        }
                    }
                    showch(text9);
                    return true;
                }
                // Uses the character numbered by sf["vnum"] instead of tf["tempnum"].
                if (comname.StartsWith("vcha"))
                {
                    showch(sf["cha" + sf["vnum"] + comname.Substring(4)]);
                    return true;
                }
                if (comname.StartsWith("var"))
                {
                    // Substring(4) skips "var" plus one more character, so "var_x" shows sf["x"].
                    showch(sf[comname.Substring(4)]);
                    return true;
                }
            }
            else
            {
                // Lines starting with ";" are skipped. "*" lines are labels that are skipped here
                // but can still be matched by jumpscript. Any other text goes to showch.
                if (str2 == ";")
                {
                    return true;
                }
                if (str2 == "*")
                {
                    return true;
                }
                showch(str);
                return true;
            }
        }
        // Reached for an empty line or an unrecognized command name, which is simply passed over.
        return true;
    }
    //struction
    void endevent(string func){
        // SendMessage calls the named method on this GameObject's components; an empty name does
        // nothing.
        if (func != string.Empty){
            SendMessage(func);
        }
    }
    //effect
    public IEnumerator FadeOut(GameObject temp,float time, string func="",float x=0,float y=0,bool distit=true,object funcp=null)
    {
        // Fades a CanvasGroup out over time seconds while sliding it by (x,y), then optionally
        // destroys it and calls func. With func "readscript", scriptnum is captured now and passed
        // back at the end, so the callback is ignored if a jump happened during the fade.
        mylog("fadeout"+temp.name);
        int nn=0;
        if (func == "readscript")
        {
            nn = scriptnum;
        }
        CanvasGroup rect0 = temp.GetComponent<CanvasGroup>();
        // Without a CanvasGroup no fade happens, but the destroy and the callback still run.
        if(rect0){
            rect0.interactable=false;
            RectTransform rect=temp.GetComponent<RectTransform>();
            float alltime=0;
            float dx=rect.anchoredPosition.x+x;
            float dy=rect.anchoredPosition.y+y;
            // Each frame removes deltaTime/time of alpha and moves the same fraction of (x,y). The
            // loop ends after time seconds, at alpha 0, or when the object is destroyed. With time
            // 0, alltime exceeds it on the first positive deltaTime, so the loop breaks before
            // dividing by zero.
            while (rect0 && rect0.alpha > 0)
            {
                alltime+=Time.deltaTime;
                if(alltime>time){
                    break;
                }
                
                if(x!=0){
                    float fadex=rect.anchoredPosition.x+Time.deltaTime/time*x;
                    rect.anchoredPosition=new Vector2(fadex,rect.anchoredPosition.y);
                }
                if(y!=0){
                    float fadey=rect.anchoredPosition.y+Time.deltaTime/time*y;
                    rect.anchoredPosition=new Vector2(rect.anchoredPosition.x,fadey);
                }
                rect0.alpha -= Time.deltaTime / time;
                            
                if (rect0.alpha > 1)
                {
                    rect0.alpha = 1;
                }
                yield return null;
            }
            // The snap sets the exact start position plus (x,y) at alpha 0, whatever the frame
            // timing was.
            if(rect){
                rect.anchoredPosition=new Vector2(dx,dy);
                rect0.alpha=0;
            }
        }
        mylog("fadeoutend");
        // Destroy takes effect at the end of the frame, so yielding once lets the object disappear
        // before the callback runs.
        if(distit && temp){
            Destroy(temp);
            yield return null;
        }
        
        if (func != string.Empty)
        {   
            if (func == "readscript")
            {
               readscript(nn);
            }
            else
            {
                // funcp, when given, is passed as the SendMessage argument.
                if (funcp != null)
                {
                    SendMessage(func,funcp);
                }
                else
                {
                    SendMessage(func);
                }
            }
        }
    }
    /// <summary>
    /// Fades a CanvasGroup in from alpha 0 over time seconds while moving it by (x,y), clamped so
    /// it never passes the target. The object stays unclickable until the fade ends. With sendclone
    /// set, the faded object is passed to func.
    /// </summary>
    IEnumerator FadeIn(GameObject temp,float time, string func="",float x=0,float y=0,bool sendclone=false)
    {
        mylog("fadein");
        int nn=0;
        if (func == "readscript")
        {
            nn = scriptnum;
        }
        CanvasGroup rect0 = temp.GetComponent<CanvasGroup>();
        if(rect0){
            rect0.interactable=false;
            RectTransform rect=temp.GetComponent<RectTransform>();
            rect0.alpha = 0;
            // The target is the current position plus the offset; for example, anchored x 100 with
            // x -50 ends at 50.
            float dx=rect.anchoredPosition.x+x;
            float dy=rect.anchoredPosition.y+y;
            float alltime=0;
            while (rect0 && rect0.alpha < 1)
            {
                alltime+=Time.deltaTime;
                if(alltime>time){
                    break;
                }
                
                if(x!=0){
                    float fadex=rect.anchoredPosition.x+Time.deltaTime/time*x;
                    if(x>0 && fadex>dx){
                        fadex=dx;
                    }
                    if(x<0 && fadex<dx){
                        fadex=dx;
                    }
                    rect.anchoredPosition=new Vector2(fadex,rect.anchoredPosition.y);
                }
                if(y!=0){
                    float fadey=rect.anchoredPosition.y+Time.deltaTime/time*y;
                    if(y>0 && fadey>dy){
                        fadey=dy;
                    }
                    if(y<0 && fadey<dy){
                        fadey=dy;
                    }
                    rect.anchoredPosition=new Vector2(rect.anchoredPosition.x,fadey);
                }
                // Alpha is kept within 0 to 1 each frame before it is applied.
                float fadetemp=rect0.alpha+Time.deltaTime / time;
                if (fadetemp > 1)
                {
                    fadetemp = 1;
                }
                if(fadetemp<0){
                    fadetemp=0;
                }
                rect0.alpha = fadetemp;
                yield return null;
            }
            // When the loop ends on time, this snap places the object exactly on target with full
            // alpha.
            if(rect){
                rect.anchoredPosition=new Vector2(dx,dy);
                rect0.alpha=1;
            }
        }
        mylog("fadeinend");
        if(rect0){
            rect0.interactable=true;
        }
       
        if (func != string.Empty)
        {
            if (func == "readscript")
            {
               readscript(nn);
            }
            else
            {   
                if(sendclone){
                    SendMessage(func,temp);
                }else{
                    SendMessage(func);
                }
            }
        }
    }
    /// <summary>
    /// Slides a CanvasGroup by (x,y) over time seconds without touching alpha, keeps it unclickable
    /// during the move, then calls func the same way FadeIn does.
    /// </summary>
    IEnumerator FadeMove(GameObject temp,float time, string func,float x=0,float y=0)
    {
        int nn=0;
        if (func == "readscript")
        {
            nn = scriptnum;
        }
        mylog("fademove");
        CanvasGroup rect0 = temp.GetComponent<CanvasGroup>();
        if(rect0){
            rect0.interactable=false;
            RectTransform rect=temp.GetComponent<RectTransform>();
            // dx and dy are the start position plus the offset. Each axis is clamped so it cannot
            // pass its target in either direction.
            float dx=rect.anchoredPosition.x+x;
            float dy=rect.anchoredPosition.y+y;
            // bt stops the loop once either axis reaches its target. The snap after the loop then
            // sets both axes exactly.
            bool bt=true;
            float alltime=0;
            while (bt && rect)
            {
                alltime+=Time.deltaTime;
                if(alltime>time){
                    break;
                }
                float fadex=rect.anchoredPosition.x;
                float fadey=rect.anchoredPosition.y;
                if(x!=0){
                    fadex=rect.anchoredPosition.x+Time.deltaTime/time*x;
                    if(x>0 && fadex>dx){
                        fadex=dx;
                        bt=false;
                    }
                    if(x<0 && fadex<dx){
                        fadex=dx;
                        bt=false;
                    }
                }
                if(y!=0){
                    fadey=rect.anchoredPosition.y+Time.deltaTime/time*y;
                    if(y>0 && fadey>dy){
                        fadey=dy;
                        bt=false;
                    }
                    if(y<0 && fadey<dy){
                        fadey=dy;
                        bt=false;
                    }
                }
                rect.anchoredPosition=new Vector2(fadex,fadey);
                yield return null;
            }
            if(rect){
                rect.anchoredPosition=new Vector2(dx,dy);
            }
        }
        mylog("fademoveend");
        rect0.interactable=true;
       
        if (func != string.Empty)
        {
            if (func == "readscript")
            {
               readscript(nn);
            }
            else
            {   
                SendMessage(func);
            }
        }
    }
    /// <summary>
    /// Fades a SpriteRenderer out while moving its localPosition by (x,y) over the full duration.
    /// temp is destroyed at the end even without a SpriteRenderer. There is no final snap, so the
    /// last position depends on frame timing.
    /// </summary>
    IEnumerator spriteFadeOut(GameObject temp,float time, string func,float x=0,float y=0){
        int nn=0;
        if (func == "readscript")
        {
            nn = scriptnum;
        }
        mylog("spritefadeout");
        SpriteRenderer rect0 = temp.GetComponent<SpriteRenderer>();
        if(rect0){
            float alltime=0;
            Transform rect=temp.GetComponent<Transform>();
            while (rect0 && rect0.color.a > 0)
            {
                alltime+=Time.deltaTime;
                if(alltime>time){
                    break;
                }
                if(x!=0){
                    float fadex=rect.localPosition.x+Time.deltaTime/time*x;
                    rect.localPosition=new Vector3(fadex,rect.localPosition.y,rect.localPosition.z);
                }
                if(y!=0){
                    float fadey=rect.localPosition.y+Time.deltaTime/time*y;
                    rect.localPosition=new Vector3(rect.localPosition.x,fadey,rect.localPosition.z);
                }
                // The new alpha is clamped to 0 to 1 before a new Color is assigned, because a
                // component of color cannot be set on its own.
                float fadetemp=rect0.color.a - Time.deltaTime/time;
                if (fadetemp < 0){
                    fadetemp = 0;
                }
                if(fadetemp>1){
                    fadetemp=1;
                }
                rect0.color=new Color(rect0.color.r,rect0.color.g,rect0.color.b,fadetemp);
                yield return null;
            }
        }
        mylog("spritefadeoutfin");
        Destroy(temp);
        if (func != string.Empty)
        {
            if (func == "readscript")
            {
               readscript(nn);
            }
            else
            {   
                SendMessage(func);
            }
        }    
    }
    /// <summary>
    /// Sets the sprite's alpha to 0, raises it to 1 over time seconds while moving it by (x,y),
    /// then snaps to the start position plus offset with full alpha. funcp, when not empty, goes to
    /// func as a string argument.
    /// </summary>
    IEnumerator spriteFadeIn(GameObject temp,float time, string func,string funcp="",float x=0,float y=0){
        int nn=0;
        if (func == "readscript")
        {
            nn = scriptnum;
        }
        mylog("spritefadein");
        SpriteRenderer rect0 = temp.GetComponent<SpriteRenderer>();
        if(rect0){
            float alltime=0;
            Transform rect=temp.GetComponent<Transform>();
            float dy=rect.localPosition.y+y;
            float dx=rect.localPosition.x+x;
            rect0.color=new Color(rect0.color.r,rect0.color.g,rect0.color.b,0);
            while (rect0 && rect0.color.a<1)
            {
                alltime+=Time.deltaTime;
                if(alltime>time){
                    break;
                }
                if(x!=0){
                    float fadex=rect.localPosition.x+Time.deltaTime/time*x;
                    rect.localPosition=new Vector3(fadex,rect.localPosition.y,rect.localPosition.z);
                }
                if(y!=0){
                    float fadey=rect.localPosition.y+Time.deltaTime/time*y;
                    rect.localPosition=new Vector3(rect.localPosition.x,fadey,rect.localPosition.z);
                }
                float fadetemp=rect0.color.a + Time.deltaTime/time;
                if (fadetemp > 1){
                    fadetemp = 1;
                }
                if(fadetemp<0){
                    fadetemp=0;
                }
                rect0.color=new Color(rect0.color.r,rect0.color.g,rect0.color.b,fadetemp);
                yield return null;
            }
            if(rect){
                rect.localPosition=new Vector3(dx,dy,rect.localPosition.z);
                rect0.color=new Color(rect0.color.r,rect0.color.g,rect0.color.b,1);
            }
        }
        mylog("spritefadeinend");
        // Any object named tempbg is destroyed once the fade-in finishes and before the callback
        // runs.
        if(GameObject.Find("tempbg")){
            Destroy(GameObject.Find("tempbg"));
        }
        if (func != string.Empty)
        {
            if (func == "readscript")
            {
               readscript(nn);
            }
            else
            {   
                if(funcp!=string.Empty){
                    SendMessage(func,funcp);
                }else{
                    SendMessage(func);
                }
            }
        }   
    }
    /// <summary>
    /// Moves a transform by (x,y) in local space over time seconds, clamping each axis at its
    /// target.
    /// </summary>
    IEnumerator spriteMoveBy(GameObject temp,float time, string func,float x=0,float y=0){
        Transform rect=temp.GetComponent<Transform>();
        // ax and ay are the start position plus the offset, fixed before the first frame moves
        // anything.
        float ax=x+rect.localPosition.x;
        float ay=y+rect.localPosition.y;
        float alltime=0;
        // Exact float comparison. The time limit in the loop and the snap after it are what
        // guarantee the move ends at the target.
        while (rect.localPosition.x!=ax || rect.localPosition.y!=ay)
        {
            alltime+=Time.deltaTime;
            if(alltime>time){
                break;
            }
            if(x!=0){
                float movex=rect.localPosition.x+Time.deltaTime/time*x;
                if(x>0 && movex>ax){
                    movex=ax;
                }
                if(x<0 && movex<ax){
                    movex=ax;
                }
                rect.localPosition=new Vector3(movex,rect.localPosition.y,rect.localPosition.z);
            }
            if(y!=0){
                float movey=rect.localPosition.y+Time.deltaTime/time*y;
                if(y>0 && movey>ay){
                    movey=ay;
                }
                if(y<0 && movey<ay){
                    movey=ay;
                }
                rect.localPosition=new Vector3(rect.localPosition.x,movey,rect.localPosition.z);
            }
            yield return null;
        }
        // The final assignment puts the transform on the target even when the time limit ended the
        // loop early.
        rect.localPosition=new Vector3(ax,ay,rect.localPosition.z);
    }
}
