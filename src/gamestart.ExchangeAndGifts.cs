/*
 * Builds the shop exchange screens and the room gift actions. showshop3_1 refills the shop list
 * with "pri" rows that open exchangekeep and "tro" rows whose sf value decides whether
 * exchangefish can be clicked. exchangekeep opens a ui_keep panel where exactly af["pri"+num+"c"]
 * matching entries or substitutes must be marked. chooseexchangekeepbt keeps the counter and the
 * enter button in step, and enterexchangekeep serialises the marks for exchangekeep.php. Money and
 * book gifts follow a similar path: a flag-gated script jump, then a choice list or panel, then a
 * getpost request that names a follow-up method. tf carries the chosen row and the request payload
 * between these steps, so each request reads the values set just before it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public partial class gamestart : MonoBehaviour
{
    IEnumerator showshop3_1()
    {
        GameObject t_obj=GameObject.Find("ui_shop");
        settext(t_obj.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_itembt4"]);
        t_obj.transform.Find("bt2").gameObject.SetActive(false);
        t_obj.transform.Find("bt3").gameObject.SetActive(false);
        t_obj.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(441f,-165f);

        // Destroy only takes effect at the end of the frame, so the children stay in place while
        // the loop indexes up to childCount. Rows added later in the same frame are appended after
        // them, and the old rows vanish afterwards.
        GameObject obj_content=t_obj.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
        for(int i=0;i<obj_content.transform.childCount;i++){
            Destroy(obj_content.transform.GetChild(i).gameObject);
        }
        // A GameObject can hold only one layout group, and the removed GridLayoutGroup lingers
        // until the frame ends. The coroutine therefore waits one frame before adding the
        // VerticalLayoutGroup. Without a grid it carries on in the same frame.
        if(obj_content.GetComponent<GridLayoutGroup>()){
            Destroy(obj_content.GetComponent<GridLayoutGroup>());
            yield return 0;
        }
        if(!obj_content.GetComponent<VerticalLayoutGroup>()){
            // Rows are stretched to the content width but keep the prefab's height, and they are
            // stacked top-down with 10 units between them.
            VerticalLayoutGroup t_group=obj_content.AddComponent<VerticalLayoutGroup>();
            t_group.childAlignment=TextAnchor.UpperCenter;
            t_group.childControlWidth=true;
            t_group.childControlHeight=false;
            t_group.spacing=10;
        }

        // One row is added per pri entry, from 1 to af["pricount"]; a count of 0 or less adds
        // none. The row name ends in the entry number so the click can read it back: "ui_pribt" is
        // 8 characters, so "ui_pribt12".Substring(8) gives "12".
        int all=strtonum(af["pricount"]) ;
        for(int sc=1;sc<=all;sc++){
            GameObject new_obj=(GameObject)Instantiate(myload("ui/ui_shop_bt3",typeof(GameObject)));
            new_obj.transform.SetParent(obj_content.transform);
            new_obj.name="ui_pribt"+sc;
            new_obj.GetComponent<Button>().enabled=true;
            RectTransform t_top=new_obj.GetComponent<RectTransform>();
            t_top.localScale=new Vector3(1,1,1);
            settext(new_obj.transform.Find("Text1").gameObject.GetComponent<Text>(),af["pri"+sc]); 
            new_obj.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/pri"+sc,typeof(Sprite));
            // pri rows show only a label and a picture, so the count text and both status images
            // are removed.
            Destroy(new_obj.transform.Find("Text0").gameObject);
            Destroy(new_obj.transform.Find("Image2").gameObject);
            Destroy(new_obj.transform.Find("Image3").gameObject);
            Button t_bt=new_obj.gameObject.GetComponent<Button>();
            t_bt.onClick.RemoveAllListeners();
            t_bt.onClick.AddListener(delegate () { playse1("page","0",false); exchangekeep(new_obj.name.Substring(8)); });
        }

        // tro rows reuse the same prefab, and their suffix again follows an 8-character prefix,
        // "ui_trobt".
        all=strtonum(af["trocount"]) ;
        for(int sc=1;sc<=all;sc++){
            GameObject new_obj=(GameObject)Instantiate(myload("ui/ui_shop_bt3",typeof(GameObject)));
            new_obj.transform.SetParent(obj_content.transform);
            new_obj.name="ui_trobt"+sc;
            RectTransform t_top=new_obj.GetComponent<RectTransform>();
            t_top.localScale=new Vector3(1,1,1);
            settext(new_obj.transform.Find("Text1").gameObject.GetComponent<Text>(),af["tro"+sc]); 
            settext(new_obj.transform.Find("Text0").gameObject.GetComponent<Text>(),"X"+af["tro"+sc+"c"]); 
            new_obj.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/tro1",typeof(Sprite));
            Button t_bt=new_obj.gameObject.GetComponent<Button>();
            // sf["tro"+sc] picks the row state. "2" keeps Image2, hides Image3 and disables the
            // button. "1" hides both images and wires the click to exchangefish. Any other value,
            // empty included, keeps Image3, hides Image2 and leaves the button disabled.
            if(sf["tro"+sc]=="2"){
                new_obj.transform.Find("Image3").gameObject.SetActive(false);
                t_bt.enabled=false;
            }
            else if(sf["tro"+sc]=="1"){
                new_obj.transform.Find("Image2").gameObject.SetActive(false);
                new_obj.transform.Find("Image3").gameObject.SetActive(false);
                t_bt.enabled=true;
                t_bt.onClick.RemoveAllListeners();
                t_bt.onClick.AddListener(delegate () { playse1("page","0",false); exchangefish(new_obj.name.Substring(8)); });
            }
            else{
                new_obj.transform.Find("Image2").gameObject.SetActive(false);
                t_bt.enabled=false;
            }
        }
    }
    /// <summary>
    /// Opens the selection panel for pri entry num. num is stored twice: tempitem is used to find
    /// the shop row and its requirements again, and tempitemnum goes into the request body. The
    /// shop slides 2000 units left here, and disexchangekeep slides it back by the same amount.
    /// </summary>
    void exchangekeep(string num){

        tf["tempitem"]=num;
        tf["tempitemnum"]=num;
        // The chosen shop row shows its marker image while the panel is open, and disexchangekeep
        // hides it again.
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_pribt"+tf["tempitem"]+"/Image").gameObject.SetActive(true);        
        
        StartCoroutine(FadeMove(GameObject.Find("ui_shop"),0.5f,"",-2000,0)); 

        GameObject new_obj=(GameObject)Instantiate(myload("ui/ui_keep1",typeof(GameObject)));
        new_obj.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform t_rect=new_obj.GetComponent<RectTransform>();	
        t_rect.localScale=new Vector3(1,1,1);
        // Zero offsets make the panel's edges match its anchors, so with stretched anchors it
        // fills myui.
        t_rect.offsetMin=new Vector2(0, 0);
        t_rect.offsetMax=new Vector2(0, 0);
        new_obj.name="ui_keep";  

        settext(new_obj.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_itembt1"]);
        settext(new_obj.transform.Find("backbt/Text").gameObject.GetComponent<Text>(),af["ui_back"]);
        settext(new_obj.transform.Find("enterbt/Text").gameObject.GetComponent<Text>(),af["ui_enter"]);
        // The counter starts at 0 of the required count and is rewritten by chooseexchangekeepbt.
        // The enter button stays disabled until the two numbers match.
        settext(new_obj.transform.Find("Image/Text").gameObject.GetComponent<Text>(),"0/"+af["pri"+num+"c"]);

        Button t_bt=new_obj.transform.Find("enterbt").gameObject.GetComponent<Button>();
        t_bt.interactable=false;
        t_bt.onClick.RemoveAllListeners();
        t_bt.onClick.AddListener(delegate () {  playse1("page","0",false); enterexchangekeep(); });

        t_bt=new_obj.transform.Find("backbt").gameObject.GetComponent<Button>();
        t_bt.interactable=true;
        t_bt.onClick.RemoveAllListeners();
        t_bt.onClick.AddListener(delegate () {  playse1("page","0",false);  disexchangekeep();  });

        GameObject obj_content=new_obj.transform.Find("Image").Find("scrollrect").Find("content").gameObject;

        // Scans sf["item1_"+n] from n=1 upward and stops at the first empty value, so a gap ends
        // the scan. An entry qualifies when it isn't "-1" and its "c" value equals
        // af["pri"+num+"t"]. E.g. with type "21", item1_4 whose c is "21" is kept and item1_5
        // whose c is "31" is skipped.
        List<int> keeplist=new List<int>();
        int sc1=1;
        while(sf["item1_"+sc1]!=string.Empty){
            if(sf["item1_"+sc1]!="-1"&&sf["item1_"+sc1+"c"]==af["pri"+num+"t"]){
                keeplist.Add(sc1);
            }
            sc1++;
        }
        // Rows are added from the highest qualifying index down. "ui_keepbt" is 9 characters, so
        // Substring(9) on "ui_keepbt7" gives "7", the sf index.
        for(int sc=keeplist.Count-1;sc>=0;sc--){
            sc1=keeplist[sc];
            GameObject new_bt=Instantiate((GameObject)myload("ui/ui_keep_bt",typeof(GameObject)));
            new_bt.transform.SetParent(obj_content.transform);
            new_bt.name="ui_keepbt"+sc1;
            new_bt.GetComponent<Button>().enabled=true;	
            RectTransform t_top=new_bt.GetComponent<RectTransform>();
            t_top.localScale=new Vector3(1,1,1);
            settext(new_bt.transform.Find("Text0").gameObject.GetComponent<Text>(),af["keep"+sf["item1_"+sc1+"c"]]);
            settext(new_bt.transform.Find("Text1").gameObject.GetComponent<Text>(),af["ui_item_bt1_t1"]);   
            settext(new_bt.transform.Find("Button/Text").gameObject.GetComponent<Text>(),sf["item1_"+sc1+"name"]);  
            new_bt.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/keep"+sf["item1_"+sc1+"c"],typeof(Sprite));
            new_bt.transform.Find("Image").gameObject.SetActive(false);
            Button t_bt1=new_bt.gameObject.GetComponent<Button>();
            t_bt1.enabled=true;
            t_bt1.onClick.RemoveAllListeners();
            t_bt1.onClick.AddListener(delegate () {playse1("page","0",false); chooseexchangekeepbt(new_bt.name.Substring(9),0); });
            t_bt1=new_bt.transform.Find("Button").gameObject.GetComponent<Button>();
            t_bt1.onClick.RemoveAllListeners();
            // temp1 and new_bt are declared inside the loop, so each listener captures its own
            // row's values rather than the last row's.
            string temp1=sf["item1_"+sc1];
            t_bt1.onClick.AddListener(delegate () { showrecha(temp1); });
        }

        // Types 10–12, 20–22 and 30–32 map to the counts sf["item3_9"], sf["item3_10"] and
        // sf["item3_11"]. The ranges don't overlap, so at most one check sets temp, and any other
        // type gets no substitute rows.
        string temp="";
        if(af["pri"+num+"t"]=="30"||af["pri"+num+"t"]=="31"||af["pri"+num+"t"]=="32"){
            if(sf["item3_11"]!=string.Empty&&strtonum(sf["item3_11"])>0){
                temp="11";
            }
        }
        if(af["pri"+num+"t"]=="20"||af["pri"+num+"t"]=="21"||af["pri"+num+"t"]=="22"){
            if(sf["item3_10"]!=string.Empty&&strtonum(sf["item3_10"])>0){
                temp="10";
            }
        }
        if(af["pri"+num+"t"]=="10"||af["pri"+num+"t"]=="11"||af["pri"+num+"t"]=="12"){
            if(sf["item3_9"]!=string.Empty&&strtonum(sf["item3_9"])>0){
                temp="9";
            }
        }
        if(temp!=string.Empty){
            int num1=strtonum(sf["item3_"+temp]);
            // One row is added per substitute unit, named ui_subsbt0 up to count−1; this prefix is
            // also 9 characters. With item3_10 at "3", rows ui_subsbt0 to ui_subsbt2 follow the
            // item rows. Their click passes type 1 so the subs name is looked up.
            for(int sc=0;sc<num1;sc++){
                GameObject new_bt=Instantiate((GameObject)myload("ui/ui_keep_bt",typeof(GameObject)));
                new_bt.transform.SetParent(obj_content.transform);
                new_bt.name="ui_subsbt"+sc;
                new_bt.GetComponent<Button>().enabled=true;	
                RectTransform t_top=new_bt.GetComponent<RectTransform>();
                t_top.localScale=new Vector3(1,1,1);
                settext(new_bt.transform.Find("Text0").gameObject.GetComponent<Text>(),af["item"+temp]);
                new_bt.transform.Find("Text1").gameObject.SetActive(false);   
                new_bt.transform.Find("Button").gameObject.SetActive(false); 
                new_bt.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/item"+temp,typeof(Sprite));
                new_bt.transform.Find("Image").gameObject.SetActive(false);
                Button t_bt1=new_bt.gameObject.GetComponent<Button>();
                t_bt1.enabled=true;
                t_bt1.onClick.RemoveAllListeners();
                t_bt1.onClick.AddListener(delegate () {playse1("page","0",false); chooseexchangekeepbt(new_bt.name.Substring(9),1); });
            }
        }

        StartCoroutine(FadeIn(new_obj,0.3f,"",0,0,false));
    }   
    /// <summary>
    /// Toggles the marker, the row's Image child, on one panel row. It keeps no counter of its own
    /// and recounts the active markers across every row on each click.
    /// </summary>
    void chooseexchangekeepbt(string num,int type){
        int all=strtonum(af["pri"+tf["tempitem"]+"c"]) ;
        GameObject t_obj=GameObject.Find("ui_keep");
        Transform temp_content=t_obj.transform.Find("Image/scrollrect/content");
        string temp_bt="ui_keepbt"+num;
        if(type==1){
            temp_bt="ui_subsbt"+num;
        }
        GameObject new_bt=temp_content.Find(temp_bt).gameObject;
        int num2=0;
        for(int sc=0;sc<temp_content.childCount;sc++){
            Transform temp_tr=temp_content.GetChild(sc);
            if(temp_tr.Find("Image").gameObject.active){
                num2+=1;
            }
        }
        // Unmarking lowers the count and enables enter only on an exact match; marking is refused
        // once the count has reached the requirement. E.g. with 3 required and 2 marked, marking
        // another row gives 3/3 and enables enter. A further unmarked row is then ignored, and
        // unmarking one gives 2/3 and disables enter.
        if(new_bt.transform.Find("Image").gameObject.active){
            new_bt.transform.Find("Image").gameObject.SetActive(false);
            num2-=1;
            settext(t_obj.transform.Find("Image/Text").gameObject.GetComponent<Text>(),num2+"/"+all);
            if(num2==all){
                t_obj.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable=true;
            }
            else{
                t_obj.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable=false;
            }
        }
        else{
            if(all<=num2){
                return;
            }
            new_bt.transform.Find("Image").gameObject.SetActive(true);
            num2+=1;
            settext(t_obj.transform.Find("Image/Text").gameObject.GetComponent<Text>(),num2+"/"+all);
            if(num2==all){
                t_obj.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable=true;
            }
        }
    }
    /// <summary>
    /// Builds the exchangekeep.php body as a JSON object, with the "n" keys in child order, which
    /// is descending index. E.g. entry 2 with ui_keepbt9, ui_keepbt4 and two substitute rows marked
    /// gives {"b":2,"n0":9,"n1":4,"item":2,"la":…}, where la holds mylanguage.
    /// </summary>
    void enterexchangekeep(){
        GameObject t_obj=GameObject.Find("ui_keep");
        Transform temp_content=t_obj.transform.Find("Image/scrollrect/content");
        tf["tempitem0"]="{\"b\":"+tf["tempitemnum"]+",";

        int num=0;
        int num1=0;
        for(int sc=0;sc<temp_content.childCount;sc++){
            Transform temp_tr=temp_content.GetChild(sc);
            if(temp_tr.Find("Image").gameObject.active){
                // Both prefixes are 9 characters long, so the first 9 characters tell item rows
                // from substitute rows. Substitutes are only counted, not listed.
                if(temp_tr.name.Substring(0,9)=="ui_keepbt"){
                    tf["tempitem0"]+="\"n"+num+"\":"+temp_tr.name.Substring(9)+",";
                    num=num+1;
                }
                else{
                    num1+=1;
                }
            }
        }
        tf["tempitem0"]+="\"item\":"+num1+",\"la\":\""+mylanguage+"\"}";
        enterexchangekeep1();
    }
    /// <summary>
    /// Passes its own name to getpost along with enterexchangekeep2 and the body from
    /// enterexchangekeep, so tf["tempitem0"] must be built before this runs.
    /// </summary>
    void enterexchangekeep1(){
        StartCoroutine(getpost("exchangekeep.php",true,"enterexchangekeep2","enterexchangekeep1","error_to_start","",tf["tempitem0"]));        
    }
    /// <summary>
    /// Closes the panel, then shows the entry's reward text af["pri"+n+"rewardt"].
    /// </summary>
    void enterexchangekeep2(){
        disexchangekeep();
        showalert(af["pri"+tf["tempitem"]+"rewardt"],"",false,false);
    }
    /// <summary>
    /// Undoes exchangekeep: hides the shop row marker, fades the panel out and moves the shop +2000
    /// to cancel the −2000 move.
    /// </summary>
    void disexchangekeep(){
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_pribt"+tf["tempitem"]+"/Image").gameObject.SetActive(false);
        StartCoroutine(FadeOut(GameObject.Find("ui_keep"),0.3f,"",0,0,true));
        StartCoroutine(FadeMove(GameObject.Find("ui_shop"),0.5f,"",2000,0));  
    }
    /// <summary>
    /// Marks the chosen tro row and sends its bare number, not a JSON object, as the
    /// exchangefish.php body.
    /// </summary>
    void exchangefish(string num){
        tf["tempitem"]=num;
        GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_trobt"+tf["tempitem"]+"/Image").gameObject.SetActive(true);
        exchangefish1();
    }
    void exchangefish1(){
        StartCoroutine(getpost("exchangefish.php",true,"exchangefish2","exchangefish1","error_to_start","",tf["tempitem"]));
    }
    /// <summary>
    /// Gives the row the look showshop3_1 uses for state "2": marker hidden, button disabled and
    /// Image2 shown, while Image3 stays hidden from state "1".
    /// </summary>
    void exchangefish2(){
        StartCoroutine(changefish());
        GameObject t_obj=GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_trobt"+tf["tempitem"]).gameObject;
        t_obj.transform.Find("Image").gameObject.SetActive(false);
        t_obj.GetComponent<Button>().enabled=false;
        t_obj.transform.Find("Image2").gameObject.SetActive(true);
        showalert(af["exchangectext"],"",false,false);
    }
    /// <summary>
    /// Fades out both shop layers, calls movefg with pos "c" and tar "0", then restores the room
    /// buttons.
    /// </summary>
    void disshop(){
        StartCoroutine(FadeOut(GameObject.Find("ui_shop"),0.3f,"",0,0,true));
        StartCoroutine(FadeOut(GameObject.Find("ui_shopsys"),0.3f,"",0,0,true));

        Dictionary<string,string> temp_dic=new Dictionary<string,string>();
        temp_dic["pos"]="c";
        temp_dic["tar"]="0";
        StartCoroutine(movefg(temp_dic,""));
        showroombt();
    }
    /// <summary>
    /// FadeOut receives "gomain1" by name. gomain1 passes sf["event"] to readks and jumps to the
    /// *leave label.
    /// </summary>
    void gomain(){
        disroomsys();
        StartCoroutine(FadeOut(GameObject.Find("ui_top"),0.3f,"gomain1",0,142,true));
    }
    void gomain1(){
        readks(sf["event"]);
        jumpscript("*leave");
    }
    /// <summary>
    /// The gotalk.php coroutine, with tf["tempnum"] as body and readevent1 named, is started before
    /// the room controls and top bar are hidden.
    /// </summary>
    void gotalk(){
        gotalk0();
        disroomsys();
        distop();
    }
    void gotalk0(){
        StartCoroutine(getpost("gotalk.php",true,"readevent1","gotalk0","error_to_start","",tf["tempnum"]));
    }
    void gosendmoney(){
        disroomsys("gosendmoney1");
    }
    /// <summary>
    /// While sf["event_sendmoneye1"] isn't "2", upsf is called with that key in tf["upsf"] and
    /// *sendmoneye1 plays instead of the amount list. After that, money under 100 plays
    /// *sendmoneye0.
    /// </summary>
    void gosendmoney1(){
        readks(sf["event"]);
        if(sf["event_sendmoneye1"]!="2"){
            tf["upsf"]="event_sendmoneye1";
            upsf();
            jumpscript("*sendmoneye1");
        }
        else{
            int money=strtonum(sf["money"]);
            if(money<100){
                jumpscript("*sendmoneye0");
                return;
            }
            // textlist and calllist are parallel, so label i calls method i by name. E.g. money
            // 700 offers 100, 500 and back, and 1000 or more adds the third amount. Back stays
            // last, and dissendmoney is also passed as a separate argument.
            List<string>    textlist=new List<string>{
                af["ui_sendmoney1"]
            };
            List<string>    calllist=new List<string>{
                    "sendmoney100"
            };
            if(money>=500){
                textlist.Add(af["ui_sendmoney2"]);
                calllist.Add("sendmoney500");
            }
            if(money>=1000){
                textlist.Add(af["ui_sendmoney3"]);
                calllist.Add("sendmoney1000");
            }
            textlist.Add(af["ui_back"]);
            calllist.Add("dissendmoney");
            showlistbt(textlist,calllist,true,"dissendmoney",0);
        }

    }
    void sendmoney100(){
        tf["tempmoney"]="100";
        gosendmoney2();
    }
    void sendmoney500(){
        tf["tempmoney"]="500";
        gosendmoney2();
    }
    void sendmoney1000(){
        tf["tempmoney"]="1000";
        gosendmoney2();
    }
    /// <summary>
    /// Builds {"tempmoney":500,"tempnum":N} from the chosen amount and tf["tempnum"].
    /// tf["tempitem"] is reused for this body, replacing any shop entry number it held.
    /// </summary>
    void gosendmoney2(){
        disblankbt();  
        tf["tempitem"]="{\"tempmoney\":"+tf["tempmoney"]+",\"tempnum\":"+tf["tempnum"]+"}";
        gosendmoney0();
    }
    void gosendmoney0(){
        StartCoroutine(getpost("sendmoney.php",true,"gosendmoney3","gosendmoney0","error_to_start","",tf["tempitem"]));
    }
    void gosendmoney3(){
        changemoney();
        readevent1();
    }
    void dissendmoney(){
        disblankbt();
        intoroom3();
    }
    void gosendbook(){
        disroomsys("gosendbook1");
    }
    /// <summary>
    /// Counts the books whose sf["item2_"+n] is "1" for n from 1 to af["bookcount"]. With none,
    /// *sendbooke0 plays before the event_sendbooke1 check, so that flag is only set when a book
    /// row can be shown.
    /// </summary>
    void gosendbook1(){
        readks(sf["event"]);
        int num=0;
        int all=strtonum(af["bookcount"]);
        for(int sc=1;sc<=all;sc++){
            if(sf["item2_"+sc]=="1"){
                num++;
            }
        }
        if(num<=0){
            jumpscript("*sendbooke0");
            return;
        }
        if(sf["event_sendbooke1"]!="2"){
            tf["upsf"]="event_sendbooke1";
            upsf();
            jumpscript("*sendbooke1");
        }
        else{
            StartCoroutine(gosendbook2());
        }
    }
    /// <summary>
    /// Uses the same panel setup as exchangekeep, reusing the ui_item prefab with bt2, bt3 and
    /// ui_item_num removed. Here the destroy loop runs after the layout swap but before any row is
    /// added, so only the prefab's own children are removed.
    /// </summary>
    IEnumerator gosendbook2(){
        GameObject new_obj=(GameObject)Instantiate(myload("ui/ui_item",typeof(GameObject)));
        new_obj.transform.SetParent(myui.transform);
        Resources.UnloadUnusedAssets();
        RectTransform t_rect=new_obj.GetComponent<RectTransform>();	
        t_rect.localScale=new Vector3(1,1,1);
        t_rect.offsetMin=new Vector2(0, 0);
        t_rect.offsetMax=new Vector2(0, 0);
        new_obj.name="ui_item";  

        settext(new_obj.transform.Find("bt1").Find("Text").gameObject.GetComponent<Text>(),af["ui_itembt2"]);
        settext(new_obj.transform.Find("backbt").Find("Text").gameObject.GetComponent<Text>(),af["ui_back"]);
        new_obj.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(441f,-165f);

        Destroy(new_obj.transform.Find("bt2").gameObject);
        Destroy(new_obj.transform.Find("bt3").gameObject);
        Button t_bt=new_obj.transform.Find("backbt").gameObject.GetComponent<Button>();
        t_bt.onClick.RemoveAllListeners();
        t_bt.onClick.AddListener(delegate () { playse1("page","0",false); dissendbook(); });
        if(new_obj.transform.Find("ui_item_num")){
            Destroy(new_obj.transform.Find("ui_item_num").gameObject);
        }

        GameObject obj_content=new_obj.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
        if(obj_content.GetComponent<GridLayoutGroup>()){
            Destroy(obj_content.GetComponent<GridLayoutGroup>());
            yield return 0;
        }
        if(!obj_content.GetComponent<VerticalLayoutGroup>()){
            VerticalLayoutGroup t_group=obj_content.AddComponent<VerticalLayoutGroup>();
            t_group.childAlignment=TextAnchor.UpperCenter;
            t_group.childControlWidth=true;
            t_group.childControlHeight=false;
            t_group.spacing=10;
        }


        for(int sc=0;sc<obj_content.transform.childCount;sc++){
            Destroy(obj_content.transform.GetChild(sc).gameObject);
        }

        int all=strtonum(af["bookcount"]) ;
        // Only books whose sf value is "1" get a row. "ui_itembt" is 9 characters, so
        // "ui_itembt6".Substring(9) gives "6".
        for(int sc=1;sc<=all;sc++){
            if(sf["item2_"+sc]=="1"){
                GameObject new_obj2=(GameObject)Instantiate(myload("ui/ui_item_bt3",typeof(GameObject)));
                new_obj2.transform.SetParent(obj_content.transform);
                new_obj2.name="ui_itembt"+sc;
                RectTransform t_top=new_obj2.GetComponent<RectTransform>();
                t_top.localScale=new Vector3(1,1,1);
                new_obj2.transform.Find("Text3").gameObject.SetActive(false);
                settext(new_obj2.transform.Find("Text0").gameObject.GetComponent<Text>(),af["book"+sc]); 
                settext(new_obj2.transform.Find("Text1").gameObject.GetComponent<Text>(),af["book"+sc+"t"]); 
                new_obj2.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/book1",typeof(Sprite));
                t_bt=new_obj2.gameObject.GetComponent<Button>();
                t_bt.onClick.RemoveAllListeners();
                t_bt.onClick.AddListener(delegate () { playse1("page","0",false); sendbook(new_obj2.name.Substring(9)); });
            }
        }

        StartCoroutine(FadeIn(new_obj,0.3f,"",0,0,false));
    }
    void dissendbook(){
        StartCoroutine(FadeOut(GameObject.Find("ui_item"),0.3f,"",0,0,true));
        showroombt();
    }
    /// <summary>
    /// Marks the row and builds {"tempbook":6,"tempnum":N}. tf["tempbook"] is kept so sendbook2 can
    /// look up the book text afterwards.
    /// </summary>
    void sendbook(string num){
        GameObject.Find("ui_item").transform.Find("Image/scrollrect/content/ui_itembt"+num+"/Image").gameObject.SetActive(true);
        tf["tempbook"]=num;
        tf["tempitem"]="{\"tempbook\":"+tf["tempbook"]+",\"tempnum\":"+tf["tempnum"]+"}";
        sendbook1();

    }
    void sendbook1(){
        StartCoroutine(getpost("sendbook.php",true,"sendbook2","sendbook1","error_to_start","",tf["tempitem"]));
    }
    /// <summary>
    /// Calls gettro with "3", closes the panel and copies af["book"+n] for the sent book into
    /// sf["tempbook"] before readevent1.
    /// </summary>
    void sendbook2(){
        gettro("3");
        StartCoroutine(FadeOut(GameObject.Find("ui_item"),0.3f,"",0,0,true));
        sf["tempbook"]=af["book"+tf["tempbook"]];
        readevent1();
    }
    /// <summary>
    /// Follows the same fade pattern as gomain, but hands "gogame10" to FadeOut by name.
    /// </summary>
    void gogame1(){
        StartCoroutine(FadeOut(GameObject.Find("ui_top"),0.3f,"gogame10",0,142,true));
        disroomsys();
    }
}
