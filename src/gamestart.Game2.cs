/*
 * Runs the second mini-game and the steps around it for the character selected by tf["tempnum"],
 * with all state kept in the string-keyed tables sf and tf. The rank screen lists unlocked ranks.
 * Paying a rank's cost deducts money and posts the choice to gogame2.php. Showing the game opens
 * the tutorial on first play, then an optional item prompt, then a timed round: buttons spawn
 * every 0.3 s until the tick budget runs out, and taps fill a gauge before gameover1 runs.
 * Pre-game purchase menus and the day-end dispatcher follow. Callbacks pass between fades, dialogs
 * and server posts as method-name strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

public partial class gamestart : MonoBehaviour {

	/* GAME 2 */
	void gogame20() {
		//show basic ui
		GameObject currobj = (GameObject)Instantiate (myload("ui/ui_selectrank", typeof(GameObject)));
		// Parents the panel under myui, then zeroes both offsets so the panel stretches to fill
		// its parent.
		currobj.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rectTransform = currobj.GetComponent<RectTransform>();
		rectTransform.localScale = new Vector3(1f,1f,1f);
		rectTransform.offsetMin = new Vector2(0,0);
		rectTransform.offsetMax = new Vector2(0,0);
		currobj.name = "ui_selectrank";
		
		
		//text
		string tempmag="";
		// A slot is described only when its value is non-empty and parses above 0. For example, a
		// value of "2" shows af["pregame2c2"]. Any other value shows af["nopre"].
		if (sf ["cha" + tf ["tempnum"] + "_game2mag1"] != string.Empty && strtonum(sf ["cha" + tf ["tempnum"] + "_game2mag1"])>0) {
			tempmag=tempmag+ af["pregame2c"+ sf ["cha" + tf ["tempnum"] + "_game2mag1"]]+"\n";
		}
		else{
			tempmag=tempmag+ af["nopre"]+"\n";
		}
		if (sf ["cha" + tf ["tempnum"] + "_game2mag2"] != string.Empty && strtonum(sf ["cha" + tf ["tempnum"] + "_game2mag2"])>0) {
			tempmag+= af["pregame2c"+ sf ["cha" + tf ["tempnum"] + "_game2mag2"]];
		}
		else{
			tempmag+= af["nopre"];
		}
		settext(currobj.transform.Find("title/Text").gameObject.GetComponent<Text>(),af["ui_gogame2rank"]+tempmag);
		settext(currobj.transform.Find("backbt/Text").gameObject.GetComponent<Text>(),af["ui_back"]);
		
		//button
		Button backbt = currobj.transform.Find("backbt").gameObject.GetComponent<Button>();
		// Clears any listeners the prefab carries so that the handler below is the only one.
		backbt.onClick.RemoveAllListeners();
		backbt.onClick.AddListener(() =>
		{
			playse1("page","0",false);
			disgame1rank();
		});
		
		
		
		//item rank
		GameObject content = currobj.transform.Find ("Image/scrollrect/content").gameObject;
		
		// Unity's Destroy is deferred to the end of the frame, so childCount and GetChild(j) stay
		// stable while this loop walks the old rows.
		for (int j = 0; j < content.transform.childCount; j++) {
			Destroy (content.transform.GetChild (j).gameObject);
		}
		
		// Counts down so the highest rank is listed first. A rank is listed only when its sf value
		// is at least 1, and rank 9 also needs sf["time"] to be "2".
		for(int i=9;i>=0;i--){
			if(strtonum(sf["cha" + tf ["tempnum"] + "_game2rank" + i])>=1){
				if(i==9 && sf["time"]!="2"){
					continue;
				}
				GameObject clone = (GameObject)Instantiate (myload("ui/ui_selectrank_bt", typeof(GameObject)));
				clone.transform.SetParent(content.transform);
				// "ui_itembt" is 9 characters long, so Substring(9) in the click handler recovers
				// the rank, e.g. "ui_itembt7" gives "7". clone is declared inside the loop, so
				// each handler captures its own row.
				clone.name = "ui_itembt"+i;
				rectTransform = clone.GetComponent<RectTransform>();
				rectTransform.localScale = new Vector3(1f,1f,1f);
				settext(clone.transform.Find("Text").gameObject.GetComponent<Text>(),af["game2rank"+i]);
				settext(clone.transform.Find("Text0").gameObject.GetComponent<Text>(),af["game2cost"+i]);
				backbt = clone.gameObject.GetComponent<Button>();
				backbt.onClick.RemoveAllListeners();
				backbt.onClick.AddListener(() =>
				{
					playse1("page","0",false);
					gogame21(clone.name.Substring(9));
				});
			}
		}
		
		StartCoroutine (FadeIn (currobj, 0.3f,string.Empty,0f,0f,false));
		
		
	}
	
	/// <summary>
	/// Stores the rank and reads its cost from af. If money is short, it alerts and returns before
	/// any state changes. Otherwise it deducts the cost, e.g. 500 - 200 stores "300", and refreshes
	/// the money display.
	/// </summary>
	void gogame21(string num){
		tf ["temprank"] = num;
		int money1=strtonum(af["game2cost"+num]);
		
		//money
		int money = strtonum (sf ["money"]);
		if (money < money1) {
			showalert(af["nomoney"],string.Empty,false,false);
			return;
		}
		
		sf ["money"] = numtostr (money - money1);
		changemoney ();
		
		
		//ui
		GameObject.Find("ui_selectrank").transform.Find("Image/scrollrect/content/ui_itembt" +num+"/Image").gameObject.SetActive(true);
		
		
		// Builds the JSON body by concatenation with both values unquoted, so they must be numeric
		// strings, e.g. {"temprank":3,"tempnum":1}.
		tf["tempitem"]="{\"temprank\":"+tf ["temprank"]+",\"tempnum\":"+tf["tempnum"] +"}"; 
		gogame22 ();
	}
	
	void gogame22(){
		// On success control goes to gogame13. The second callback name is this method itself, so
		// that path re-sends the same tf["tempitem"].
		StartCoroutine (getpost("gogame2.php",true, "gogame13","gogame22","error_to_start",string.Empty,tf["tempitem"],false));
	}
	

	
	void showgame2(){
		// The tutorial runs only while sf["firstgame2"] is not "2". The key is passed to upsf
		// through tf["upsf"] before the tutorial starts.
		gettro("7");
		if(sf["firstgame2"] != "2"){
			tf["upsf"]="firstgame2";
			upsf();
			showgame2tutor ();
		}
		else{
			showgame20 ();
		}
	}
	
	
	void showgame2tutor(){
		
		
		GameObject currobj = (GameObject)Instantiate (myload("ui/ui_game2tutor", typeof(GameObject)));
		currobj.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rectTransform = currobj.GetComponent<RectTransform>();
		rectTransform.localScale = new Vector3(1f,1f,1f);
		rectTransform.offsetMin = new Vector2(0,0);
		rectTransform.offsetMax = new Vector2(0,0);
		currobj.name = "ui_gametutor";
		
		// On screens at least twice as wide as tall, the tutorial image is squashed vertically to
		// 74%.
		float scaley=1f;
		if(Camera.main.aspect>=2f){
			scaley=0.74f;
		}
		currobj.transform.Find("Image").localScale=new Vector3(1f,scaley,1f);
		
		
		settext(currobj.transform.Find("Image1/Text").gameObject.GetComponent<Text>(),string.Empty);
		
		// tf["t1"] is the tutorial step counter, advanced from "0" to "6". Once the panel fades
		// in, the chain showgame2tutor0, showgame2tutor01 and showgame2tutor02 runs once per step.
		tf ["t1"] ="0";
		StartCoroutine (FadeIn (currobj, 0.3f,"showgame2tutor0",0f,0f,false));
		
	}
	
	/// <summary>
	/// Shows the text for the current step. Steps 1 to 4 each hide the previous tip and reveal the
	/// next one, and step 5 fills tip5 with af["item2"] and fades it in.
	/// </summary>
	void showgame2tutor0(){
		GameObject onetext = GameObject.Find("ui_gametutor").transform.Find("Image1/Text").gameObject;
		settext(onetext.GetComponent<Text>(),af["game2tutor"+ tf ["t1"] ]);
		// Only after the text finishes fading in does showgame2tutor01 add the tap catcher, so a
		// step cannot be skipped mid-fade.
		StartCoroutine (FadeIn (onetext, 0.3f,"showgame2tutor01",0f,0f,false));
		
		if(tf ["t1"]=="1"){
			GameObject.Find("ui_gametutor").transform.Find("Image/tip1").gameObject.SetActive(true);
		}
		if(tf ["t1"]=="2"){
			GameObject.Find("ui_gametutor").transform.Find("Image/tip1").gameObject.SetActive(false);
			GameObject.Find("ui_gametutor").transform.Find("Image/tip2").gameObject.SetActive(true);
		}
		if(tf ["t1"]=="3"){
			GameObject.Find("ui_gametutor").transform.Find("Image/tip2").gameObject.SetActive(false);
			GameObject.Find("ui_gametutor").transform.Find("Image/tip3").gameObject.SetActive(true);
		}
		if(tf ["t1"]=="4"){
			GameObject.Find("ui_gametutor").transform.Find("Image/tip3").gameObject.SetActive(false);
			GameObject.Find("ui_gametutor").transform.Find("Image/tip4").gameObject.SetActive(true);
		}
		if(tf ["t1"]=="5"){
			GameObject.Find("ui_gametutor").transform.Find("Image/tip4").gameObject.SetActive(false);
			GameObject tip5 = GameObject.Find("ui_gametutor").transform.Find("Image/tip5").gameObject;
			settext(tip5.transform.Find("Text").gameObject.GetComponent<Text>(),af["item2"]);
			StartCoroutine (FadeIn (tip5, 0.3f,string.Empty,0f,0f,false));
		}
		
	}
	
	void showgame2tutor01(){
		// Adds a full-screen screentouch button; tapping anywhere advances the tutorial through
		// showgame2tutor02.
		GameObject currobj = (GameObject)Instantiate (myload("ui/screentouch", typeof(GameObject)));
		currobj.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rectTransform = currobj.GetComponent<RectTransform>();
		rectTransform.anchoredPosition=new Vector3(0f,0f,0f);
		rectTransform.offsetMin = new Vector2(0,0);
		rectTransform.offsetMax = new Vector2(0,0);
		currobj.transform.localPosition = new Vector3(1f,1f,1f);
		currobj.transform.localScale = new Vector3(1f,1f,1f);
		currobj.name = "screentouch";
		
		Button eventbt = currobj.GetComponent<Button>();
		eventbt.onClick.AddListener(() =>
		{
			showgame2tutor02();
		});
	}
	
	void showgame2tutor02(){
		// Removes the overlay by name so only one exists per step. It then advances t1: at "6" the
		// whole tutorial fades out into showgame20, otherwise the text fades out and
		// showgame2tutor0 shows the next step.
		Destroy (GameObject.Find("screentouch"));
		GameObject onetext = GameObject.Find("ui_gametutor").transform.Find("Image1/Text").gameObject;
		tf ["t1"]=numtostr(strtonum(tf ["t1"])+1);
		if(tf ["t1"]=="6"){
			StartCoroutine (FadeOut (GameObject.Find("ui_gametutor"), 0.3f,"showgame20",0f,0f,true,null));
			
			
			
		}
		else{
			StartCoroutine (FadeOut (onetext, 0.3f,"showgame2tutor0",0f,0f,false,null));
		}
	}
	
	
	
	
	/// <summary>
	/// Resets sf["tempuseitem"] to "0". An item prompt is offered only when sf["item3_2"] is above
	/// 0, and accepting it goes through showgame2useitem, which sets the flag to "1".
	/// </summary>
	void showgame20(){
		sf["tempuseitem"]="0";
		if(strtonum(sf["item3_2"])>0){			
			showchoose(af["ui_game2_useitem"],"showgame2useitem","showgame201",true);
		}
		else{
			showgame201();		
		}
	}
	
	void showgame2useitem(){
		sf["tempuseitem"]="1";
		showgame201();
	}
	
	void showgame201(){
		mylog ("showgame201");
		playbgm("bgm6");
		gametouch = 0;

		// Rebuilds game1list with one entry per tick: entries from sf["gamel0"] to
		// sf["gamel"+(gameln-1)] are true when the value is "1". Six false entries are then
		// appended as trailing empty ticks.
		game1list.Clear ();
		int size1 = strtonum (sf ["gameln"]);
		for (int i = 0; i < size1; i++) {
			if (sf ["gamel" + i] == "1") {
				game1list.Add(true);
			
			} else {
				game1list.Add(false);
			}
		}
		
		for (int i = 0; i < 6; i++) {
			game1list.Add(false);		
		}
		
		size1 = size1 + 6;
		
		GameObject currobj = (GameObject)Instantiate (myload("ui/ui_game2", typeof(GameObject)));
		currobj.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rectTransform = currobj.GetComponent<RectTransform>();
		rectTransform.localScale = new Vector3(1f,1f,1f);
		rectTransform.localPosition = new Vector3(0f,0f,0f);
		rectTransform.offsetMin = new Vector2(0,0);
		rectTransform.offsetMax = new Vector2(0,0);
		currobj.name = "ui_game2";
		
		// The counter shows ticks divided by 3 with integer division, e.g. gameln 12 gives 18
		// entries and "6/6".
		settext(currobj.transform.Find("num").gameObject.GetComponent<Text>(),(size1/3).ToString()+"/"+(size1/3).ToString());
		settext(currobj.transform.Find("bar/Text").gameObject.GetComponent<Text>(),af["ui_game1_t1"]);
		currobj.transform.Find("bar/Image/Image").gameObject.GetComponent<Image>().fillAmount=0;
		
		Button backbt = currobj.transform.Find("Button").gameObject.GetComponent<Button>();
		backbt.onClick.RemoveAllListeners();
		// noskip is read by the spawn loop in showgame22, and the button's skipgame1 handler is
		// shared with game 1.
		noskip = true;
		
		backbt.onClick.AddListener(() =>
		{
			skipgame1();
		});
		
		StartCoroutine (FadeIn (currobj, 0.6f,"showgame21",0f,0f,false));
		

	}


	void showgame21(){
		StartCoroutine (showgame22());
	}
	/// <summary>
	/// Runs one tick per 0.3 s. A true entry spawns a button; a false entry only lets time pass, so
	/// the six padding entries give the last buttons up to 1.8 s.
	/// </summary>
	IEnumerator showgame22(){
		GameObject clone=GameObject.Find("ui_game2");
		
		int time=game1list.Count;

		string[] mytag0 = Regex.Split(af["game2tag0"], "、",RegexOptions.IgnoreCase);
		string[] mytag1 = Regex.Split(af["game2tag1"], "、",RegexOptions.IgnoreCase);
		
		int pos = 0;
		
		gametime = game1list.Count;
		// pos rises by 1 and gametime falls by at least 1 per tick, starting from Count, so pos +
		// gametime never exceeds Count. While gametime > 0, game1list[pos] therefore stays in
		// range.
		while(gametime>0 && noskip){
			if(game1list[pos]!=false){
				int ran=0;




				// A special button's chance depends on the character's _chara value: "0" 10%, "1"
				// 5%, "2" 20%, "10" 30%, "12" 3%. Any other value gives only ordinary buttons.
				if(sf ["cha" + tf ["tempnum"] + "_chara"]=="0" && Random.value<= 0.1f ){
					ran=1;
				}
				if(sf ["cha" + tf ["tempnum"] + "_chara"]=="1" && Random.value<= 0.05f ){
					ran=1;
				}			
				if(sf ["cha" + tf ["tempnum"] + "_chara"]=="2" && Random.value<= 0.2f ){
					ran=1;
				}
				if(sf ["cha" + tf ["tempnum"] + "_chara"]=="10" && Random.value<= 0.3f ){
					ran=1;
				}
				if(sf ["cha" + tf ["tempnum"] + "_chara"]=="12" && Random.value<=  0.03f){
					ran=1;
				}



				GameObject clone3 = (GameObject)Instantiate (myload("ui/ui_game2bt"+ran.ToString(), typeof(GameObject)));
				clone3.transform.SetParent(clone.transform.Find("bts"));
				// Names the button like "bt1_14". Substring(2) in the handler yields "1_14", which
				// game2touch prefixes with "bt" again to find it under bts.
				clone3.name = "bt"+ran+"_"+pos;
				RectTransform rectTransform1 = clone3.GetComponent<RectTransform>();
				rectTransform1.localScale = new Vector3(1f,1f,1f);
				
				// Picks a random spot in the play area; the int cast truncates the float toward
				// zero.
				int randompos0 = (int)Random.Range(-740f, 740f);
				int randompos1 = (int)Random.Range(-298f, 352f);

				rectTransform1.anchoredPosition =new Vector3(randompos0,randompos1,0f);
				
				Button backbt = clone3.transform.Find("bt").gameObject.GetComponent<Button>();
				backbt.onClick.RemoveAllListeners();
				
				string mytext="";
				if(ran==0){
					// The int overload of Random.Range excludes its maximum, so the index always
					// falls inside the tag array.
					mytext=mytag0[Random.Range(0,mytag0.Length)];
					Color buttonNormalColor=new Color32(231, 231, 255, 255);
					Color textNormalColor=new Color32(102, 125, 182, 255);
					// Picks one of three color pairs: below 0.3 the first, below 0.6 the second,
					// otherwise the defaults. That gives about a 30/30/40 split.
					float onlyrandomval=Random.value;
					if(onlyrandomval<0.3){
						buttonNormalColor=new Color32(252, 255, 231, 255);
						textNormalColor=new Color32(182, 176, 102, 255);
					}
					else if(onlyrandomval<0.6){
						buttonNormalColor=new Color32(231, 255, 240, 255);
						textNormalColor=new Color32(102, 182, 115, 255);
					}
					
					// ColorBlock is a struct, so it has to be copied, edited and assigned back for
					// the change to take effect.
					ColorBlock cb = backbt.colors;
					cb.normalColor = buttonNormalColor;
					backbt.colors = cb;
					
					clone3.transform.Find("bt/Text").gameObject.GetComponent<Text>().color = textNormalColor;
					backbt.onClick.AddListener(() =>
					{
						StartCoroutine (game2touch(0,clone3.name.Substring(2)));
					});
				}
				
				if(ran==1){
					mytext=mytag1[Random.Range(0,mytag1.Length)];
					backbt.onClick.AddListener(() =>
					{
						StartCoroutine (game2touch(1,clone3.name.Substring(2)));
					});
				}
				settext(clone3.transform.Find("bt/Text").gameObject.GetComponent<Text>(),mytext);
			}
			
			yield return new WaitForSeconds(0.3f);
			
			// Clamped at 0 because game2touch can drive gametime below zero.
			int time0=gametime/3;
			if(time0<0){
				time0=0;
			}
			settext(clone.transform.Find("num").gameObject.GetComponent<Text>(),time0.ToString()+"/"+(game1list.Count/3).ToString());
			pos++;
			gametime--;
		}
		
		// When the loop ends, by budget or skip, p1 is hidden and the buttons fade out into
		// game2over.
		clone.transform.Find("p1").gameObject.SetActive(false);
		StartCoroutine (FadeOut (clone.transform.Find("bts").gameObject, 0.3f,"game2over",0f,0f,true,null));
	}
	
	
	/// <summary>
	/// Each tap adds 2 to gametouch. A special tap also replays the counter animation and removes 9
	/// ticks, which is 2.7 s of spawning, then redraws the counter.
	/// </summary>
	IEnumerator game2touch(int type,string num){
		mylog("game2touch"+num);
		
		playse1("win","0",false);
		
		GameObject clone=GameObject.Find("ui_game2");
		gametouch = gametouch + 2;
		
		if(type==1){
			clone.transform.Find("num").gameObject.GetComponent<Animator>().Play("ui_game2a", -1, 0f);
	
			gametime=gametime-9;
			int time0=gametime/3;
			if(time0<0){
				time0=0;
			}
			settext(clone.transform.Find("num").gameObject.GetComponent<Text>(),time0.ToString()+"/"+(game1list.Count/3).ToString());
		}
		
		
		// Finds the tapped button by its rebuilt name, shows its p2 child, and fades it out.
		GameObject clone3=clone.transform.Find("bts/bt"+num).gameObject;		
		
		clone3.transform.Find("bt/p2").gameObject.SetActive(true);
		StartCoroutine (FadeOut (clone3, 0.3f,string.Empty,0f,0f,true,null));
		
		
		
		// Doubling the rank's max cancels the 2 points per tap, so the ratio equals taps /
		// game2max. For example, max 20 after 5 taps gives 10/40 = 0.25. The result is clamped to
		// [0,1].
		float mw=strtonumf (af ["game2max" +tf["temprank"]]) * 2;
		
		float mw1=gametouch/mw;
		if (mw1 > 1) {
			mw1 = 1;
		}
		
		if(mw1<0){
			mw1=0;
		}
		
		Image myimage1 = clone.transform.Find ("bar/Image/Image").gameObject.GetComponent<Image> ();


		// Raises the fill by 0.01 per frame up to the target and never lowers it. Overlapping taps
		// run their own coroutines on the same image.
		while(  myimage1.fillAmount<mw1){
			myimage1.fillAmount=myimage1.fillAmount+0.01f;
			


			if(myimage1.fillAmount>mw1){
				myimage1.fillAmount=mw1;
			
		}
			yield return null;
		}
	
	}
	
	
	
	
	
	
	void game2over(){
		// Passes "2" so gameover1 resolves the result for this mini-game.
		gameover1("2");
		
	}
	
	
	
	
	
	/* PRE-GAME BUY AREA */
	
	void gopregame1(){
		// Fades out ui_top, calls gopregame10 when the fade ends, and closes the room system.
		StartCoroutine (FadeOut (GameObject.Find("ui_top"), 0.3f,"gopregame10",0f,142f,true,null));
		
		disroomsys(string.Empty);
	}
	void gopregame10(){
		// The first visit, while event_pregame1e1 is not "2", plays the intro script and records
		// it. Later visits build sf["pregame1"] from game1mag1, which is checked only for
		// emptiness here, unlike the rank screen's greater-than-0 test.
		readks(sf ["event"]);
		string myscript = "event_pregame1e1";
		if (sf [myscript] != "2") {
			jumpscript("*pregame1e1");
			tf ["upsf"] = myscript;
			upsf ();
		} else {
			sf["pregame1"]=string.Empty;
			if (sf ["cha" + tf ["tempnum"] + "_game1mag1"] != string.Empty) {
				sf["pregame1"] = af["ui_pregame11"]+ af["pregame1c"+ sf ["cha" + tf ["tempnum"] + "_game1mag1"]];
			}
			else{
				sf["pregame1"] = af["ui_pregame10"];
			}
			jumpscript("*pregame1");
		}
	}
	
	void showpregame1select(){
		// The labels and the method names run in parallel. The names match pregame1c1 to
		// pregame1c3 below, so a chosen row invokes the matching method.
		List<string> list=new List<string>{
			af["pregame1c1"],
			af["pregame1c2"],
			af["pregame1c3"]
		};
		List<string> list0=new List<string>{
			"pregame1c1",
			"pregame1c2",
			"pregame1c3"
		};
				
		showlistbt(list,list0,false,"dissendmoney",0);
	}
	
	
	void pregame1c1(){
		pregame1c (1);
	}
	void pregame1c2(){
		pregame1c (2);
	}
	void pregame1c3(){
		pregame1c (3);
	}
	

	void pregame1c(int num){
		gettro("4");
		disblankbt();
		// tempn is quoted while tempnum is not, e.g. {"tempnum":2,"tempn":"3"}.
		tf["tempitem"]="{\"tempnum\":"+tf["tempnum"] +",\"tempn\":\""+num +"\"}"; 
		gopregame11 ();
	}
	void nofunc(){
	}
	void gopregame11(){
		// The second callback name is this method itself, so that path re-sends the same payload.
		StartCoroutine (getpost("gopregame1.php",true, "readevent1","gopregame11","error_to_start",string.Empty,tf["tempitem"],false));
	}
	
	
	
	
	
	/// <summary>
	/// Repeats the game-1 purchase flow with the game-2 script keys, texts and endpoint.
	/// </summary>
	void gopregame2(){
		StartCoroutine (FadeOut (GameObject.Find("ui_top"), 0.3f,"gopregame20",0f,142f,true,null));		
		disroomsys(string.Empty);		
	}
	
	void gopregame20(){
		readks(sf ["event"]);
		string myscript = "event_pregame2e1";
		if (sf [myscript] != "2") {
			jumpscript("*pregame2e1");
			tf ["upsf"] = myscript;
			upsf ();
		} else {
			sf["pregame2"]=string.Empty;
			if (sf ["cha" + tf ["tempnum"] + "_game2mag1"] != string.Empty) {
				sf["pregame2"] = af["ui_pregame21"]+ af["pregame2c"+ sf ["cha" + tf ["tempnum"] + "_game2mag1"]];
			}
			else{
				sf["pregame2"] = af["ui_pregame20"];
			}
			jumpscript("*pregame2");
		}
				
	}
	
	void showpregame2select(){
		List<string> list=new List<string>{
			af["pregame2c1"],
			af["pregame2c2"],
			af["pregame2c3"]
		};
		List<string> list0=new List<string>{
			"pregame2c1",
			"pregame2c2",
			"pregame2c3"
		};
				
		showlistbt(list,list0,false,"dissendmoney",0);
	}
	
	void pregame2c1(){
		pregame2c (1);
	}
	void pregame2c2(){
		pregame2c (2);
	}
	void pregame2c3(){
		pregame2c (3);
	}
	
	void pregame2c(int num){
		gettro("5");
		disblankbt();
		tf["tempitem"]="{\"tempnum\":"+tf["tempnum"] +",\"tempn\":\""+num +"\"}"; 
		gopregame21 ();
	}
	
	void gopregame21(){
		StartCoroutine (getpost("gopregame2.php",true, "readevent1","gopregame21","error_to_start",string.Empty,tf["tempitem"],false));
	}
	
	void addtime(){
		stopbgm();
		// Copies the working character into sf and stores the language. The whole sf table is then
		// serialized by reupdatatext as the request body, and addtime1 continues into checkdayend.
		sf ["tempnum"] = tf ["tempnum"];
		mylog ("addtime");
		mylog (sf ["cha1_act"]);
		mylog (sf ["cha2_act"]);
		mylog (sf ["cha3_act"]);
		sf ["la"] = mylanguage;
		tf["tempitem"]=sf.reupdatatext();	
		addtime0();
	}
	
	void addtime0(){	
		StartCoroutine (getpost("addtime.php",true, "addtime1","addtime0","error_to_start",string.Empty,tf["tempitem"],false));
	}
	
	void addtime1(){
		mylog("addtime1");
		checkdayend();
	}
	
	void setinroom0 (){
		sf ["inroom"] = "0";
	}
	
	/// <summary>
	/// Steps sf["time"] back through 1 to 3, wrapping so that 1 becomes 3. tf["subtime"]="1"
	/// records that time was stepped back.
	/// </summary>
	void subtime(){
		tf ["subtime"] = "1";
		int itemp1=strtonum(sf["time"]);
		
		itemp1--;
		if (itemp1 < 1) {
			itemp1=3;
		}
		
		sf ["time"]=numtostr (itemp1);
		
	}
	
	/// <summary>
	/// Undoes subtime by stepping forward, so 3 becomes 1, and clears the flag to "0".
	/// </summary>
	void adtime(){
		tf ["subtime"] = "0";
		int itemp1=strtonum(sf["time"]);
		
		itemp1++;
		if (itemp1 > 3) {
			itemp1=1;
		}
		
		sf ["time"]=numtostr (itemp1);
		
	}
	
	/// <summary>
	/// Runs only the first pending item, then returns. The order is: every character's dayevent0,
	/// every character's dayevent1, event_send, dayeventp, the one-time summary, event_end,
	/// dayevent, each character's dayevent2. If nothing is pending, it returns to the room or the
	/// main screen.
	/// </summary>
	void checkdayend(){
		int itemp1 = strtonum (sf ["time"]);

		// With i outer, all characters' dayevent0 entries come before any dayevent1; only
		// dayevent1 switches to bgm9.
		for (int i=0; i<=1; i++) {
			for(int j=1;j<=_chanum;j++){
				string myscript="cha"+j+"_dayevent"+i;
				if (sf [myscript] != string.Empty) {
					if (i != 0) {
							playbgm ("bgm9");
					}
					// The flag ensures time steps back at most once across these branches. When
					// the summary branch later runs with the flag set, it calls adtime to restore
					// the slot.
					if (tf ["subtime"] != "1") {
						subtime ();
					}
					mylog (myscript);
					// Points tf["tempnum"] at the owning character, then hands the key to desf
					// through tf["desf"] before loading and jumping into its script.
					tf ["tempnum"] = numtostr (j);
					tf ["desf"] = myscript;
					readks (sf [myscript]);
					desf ();
					jumpscript (string.Empty);
	
					return;
				}
			}
		}

		if (sf ["event_send"] != string.Empty) {
			if (tf ["subtime"] != "1") {
				subtime ();
			}
			playbgm ("bgm9");
			readks (sf ["event_send"]);
			jumpscript (string.Empty);

			return;
		}
		if (sf ["dayeventp"] != string.Empty) {
			if (tf ["subtime"] != "1") {
				subtime ();
			}
			playbgm ("bgm9");
			readks (sf ["dayeventp"]);
			tf ["desf"] = "dayeventp";
			desf ();
			jumpscript (string.Empty);
			return;
		}
		
		if (sf ["day_showsmr"] != "2") {
			stopbgm ();
			
			if (tf ["subtime"] == "1") {
				adtime ();
			}
			tf ["upsf"] = "day_showsmr";
			upsf ();
			showsmr ();
			return;
		}
		if (sf ["event_end"] != string.Empty) {
			playbgm ("bgm9");
			readks (sf ["event_end"]);
			jumpscript (string.Empty);
			return;
		}
		if (sf ["dayevent"] != string.Empty) {
			playbgm ("bgm9");
			readks (sf ["dayevent"]);
			tf ["desf"] = "dayevent";
			desf ();
			jumpscript (string.Empty);
			return;
		}
		for (int j=1; j<=_chanum; j++) {
			string myscript="cha"+j+"_dayevent2";
			if (sf [myscript] != string.Empty) {
				playbgm ("bgm9");
				mylog (myscript);
				tf ["tempnum"] = numtostr (j);
				tf ["desf"] = myscript;
				readks (sf [myscript]);
				desf ();
				jumpscript (string.Empty);
				return;
			}
		}

		// Returns to the room only when sf["inroom"] is "1" and a character is set. Character "4"
		// goes to a poet room script chosen by sf["poetend1"].
		if (sf ["inroom"] != "1" || sf["tempnum"] == "0" || sf["tempnum"] == string.Empty) {
			showmain();
		} else {
			tf ["tempnum"] = sf ["tempnum"];
			if (sf ["tempnum"] == "4") {
				readks (sf ["event"]);
				if(sf["poetend1"]=="2"){
					jumpscript ("*intoroom_poet1");
				}
				else{
					jumpscript ("*intoroom_poet");
				}
				
			}
			else {
				readks (sf ["event"]);
				jumpscript ("*intoroom");
			}
		}
	}


}
