/*
 * Moves the player from the title screen into play. It fades the title UI to black, requests the
 * save through getsf.php, rebuilds the character name map and picks a script entry point from
 * sf["endstart"]. It also holds the heroine-name editor, a picker for choosing up to three kept
 * items before a new run, and a character card that is rendered to a texture and shown as a
 * sprite. Steps are chained by method names passed as strings to FadeIn, FadeOut, getpost and
 * SendMessage, so each step runs only from the one before it. The steps share the sf and tf string
 * dictionaries and the creatdone flag, which coroutines poll while they wait.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public partial class gamestart : MonoBehaviour
{
	/// <summary>
	/// Loads the save JSON left in tf["sf"] into sf, then shows the count badge on opbt3 only when
	/// sf["num"] is positive. For example, "0" hides it and "2" shows it with the text 2. It then
	/// fades out the reward button whose name ends with tf["tempitem"].
	/// </summary>
	void getreward2()
	{
		sf.setvalues(JsonConvert.DeserializeObject<Dictionary<string, string>>(tf["sf"]));
		GameObject ui_opg1 = GameObject.Find("ui_opg1");
		if (strtonum(sf["num"])<= 0)
		{
			ui_opg1.transform.Find("opbt3").Find("Image").gameObject.GetComponent<CanvasGroup>().alpha = 0;
		}
		else
		{
			ui_opg1.transform.Find("opbt3").Find("Image").gameObject.GetComponent<CanvasGroup>().alpha = 1;
			settext(ui_opg1.transform.Find("opbt3").Find("Image/Text").gameObject.GetComponent<Text>(), sf["num"]);
		}
		StartCoroutine(FadeOut(GameObject.Find("ui_reward").transform.Find("Image/scrollrect/content/ui_itembt"+tf["tempitem"]).gameObject, 0.3f, string.Empty, 0, 0, true));
	}

	void disreward()
	{
		// Fades out the whole reward panel; no follow-up method is named.
		StartCoroutine(FadeOut(GameObject.Find("ui_reward"), 0.3f, string.Empty, 0, 0, true));
	}
	
	void disstart()
	{
		// Starts leaving the title screen: music stops, and title input is disabled so a second
		// tap cannot start the sequence again while the fade runs.
		mylog("disstart");
		stopbgm();
		GameObject.Find("ui_opg1").GetComponent<CanvasGroup>().interactable = false;
		// The black overlay goes under myalert, and zero offsets stretch it over its parent.
		// disstart1 runs only once the fade-in has finished, so the title objects are destroyed
		// behind a fully black screen.
		GameObject black = (GameObject)GameObject.Instantiate(myload("ui/ui_black", typeof(GameObject)));
		black.name = "black";
		black.transform.SetParent(myalert.transform);
		black.transform.localPosition = new Vector3(0, 0, 0);
		black.transform.localScale = new Vector3(1, 1, 1);
		RectTransform myrt = black.GetComponent<RectTransform>();
		myrt.anchoredPosition = new Vector2(0, 0);
		myrt.offsetMax = new Vector2(0, 0);
		myrt.offsetMin = new Vector2(0, 0);
		
		StartCoroutine(FadeIn(black, 1, "disstart1"));
	}
	
	void disstart1()
	{
		// Clears the title objects along with the overlay, then asks for the save.
		Destroy(GameObject.Find("ui_opg1"));
		Destroy(GameObject.Find("openlogo"));
		Destroy(GameObject.Find("open2"));
		Destroy(GameObject.Find("black"));
		
		
		sfset();
	}
	
	void sfset()
	{
		// Requests getsf.php, and sfset1 is named to handle the reply it stores in tf["sf"].
		StartCoroutine(getpost("getsf.php", false, "sfset1", "sfset"));
	}
	
	void sfset1()
	{
		// sf is cleared first so keys from an earlier load cannot survive into the new one.
		sf.clear();
		sf.setvalues(JsonConvert.DeserializeObject<Dictionary<string, string>>(tf["sf"]));
		// An empty "fish" value counts as an incomplete save, so the request is made again. This
		// code sets no retry limit.
		if (sf["fish"]==string.Empty)
		{
			sfset();
		}
		else
		{
			// The raw JSON is dropped once it is parsed, and tempnum is copied into tf for later
			// steps.
			tf["sf"]=string.Empty;
			tf["tempnum"]=sf["tempnum"];
			calsf();
		}
	}
	
	void calsf()
	{
		// Rebuilds fgtalk from the fixed names in af, then maps each generated character's name to
		// "cha" unless that character is a single picture. getname later searches this map by
		// value.
		fgtalk.Clear();
		fgtalk = JsonConvert.DeserializeObject<Dictionary<string, string>>(af["fg_name"]);
		for (int i = 1; i <= _chanum; i++)
		{
			if(sf["cha"+i+"_is1pic"] != "1"){
				fgtalk[sf["cha"+i+"_name"]] = "cha";
			}
		}
		// The "endstart" value picks the path. "2", "3" and "4" first create every character and
		// then call startgame, recokeep or endcha1. Any other value goes to startgame with no
		// characters created.
		if (sf["endstart"]== "2")
		{
			StartCoroutine(calsf1("startgame"));
		}
		else if (sf["endstart"]=="3")
		{
			StartCoroutine(calsf1("recokeep"));
		}
		else if (sf["endstart"]=="4")
		{
			StartCoroutine(calsf1("endcha1"));
		}
		else
		{
			startgame();
		}
	}
	
	/// <summary>
	/// Creates characters one at a time, because all of them share the single creatdone flag. Each
	/// pass waits until creatdone is true before starting the next. SendMessage then calls the
	/// named method on this GameObject.
	/// </summary>
	IEnumerator calsf1 (string func = "startgame"){
		for (int i = 1; i <= _chanum; i++)
		{
			creatdone = false;
			StartCoroutine(creatcha ("cha"+i));
			while (!creatdone)
			{
				yield return null;
			}
		}
		SendMessage(func);
	}
	
	void startgame()
	{
		// tomain is set by creat4cha(true); in that case the main screen opens and the flag is
		// cleared so it fires only once.
		if(tf["tomain"] == "1")
		{
			showmain();
			tf["tomain"]=string.Empty;
		}
		else
		{
			readks(sf["event"]);
			// An empty or "0" endstart starts a fresh run at *startgame, and "1" resumes at
			// *creat4cha2; both reset time to "1". Any other value continues at *day with the
			// saved time.
			if (sf["endstart"] == string.Empty || sf["endstart"] == "0")
			{
				sf["time"] = "1";
				jumpscript("*startgame");
			}
			else if (sf["endstart"] == "1")
			{
				sf["time"] = "1";
				jumpscript("*creat4cha2");
			}
			else
			{
				jumpscript("*day");
			}
		}
	}
	
	void shownameedit()
	{
		mylog("shownameedit");
		
		// Builds the name editor, stretched to fill myui, with the current heroine name as the
		// placeholder text.
		GameObject nameedit = (GameObject)GameObject.Instantiate(myload("ui/ui_nameedit", typeof(GameObject)));
		nameedit.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform myrt = nameedit.GetComponent<RectTransform>();
		myrt.localScale = new Vector3(1, 1, 1);
		myrt.localPosition = new Vector3(0, 0, 0);
		myrt.offsetMax = new Vector2(0, 0);
		myrt.offsetMin = new Vector2(0, 0);
		
		nameedit.name = "ui_nameedit";
		
		// On screens at least twice as wide as tall, such as 2340x1080 (about 2.17), the fg image
		// moves 200 units down.
		if (Camera.main.aspect >= 2)
		{
			Vector3 op = nameedit.transform.Find("fg").gameObject.GetComponent<RectTransform>().localPosition;
			nameedit.transform.Find("fg").gameObject.GetComponent<RectTransform>().localPosition = new Vector3(op.x,op.y-200,0);
		}
		
		settext(nameedit.transform.Find("bg").Find("InputField").Find("Placeholder").gameObject.GetComponent<Text>(), sf["heroine_name"]);
		
		settext(nameedit.transform.Find("bg").Find("Image").Find("Text").gameObject.GetComponent<Text>(), af["nameeditt0"]);
		settext(nameedit.transform.Find("bg").Find("Text1").gameObject.GetComponent<Text>(), af["nameeditt1"]);
		settext(nameedit.transform.Find("bg").Find("Text2").gameObject.GetComponent<Text>(), af["nameeditt2"]);
		settext(nameedit.transform.Find("bg").Find("Text3").gameObject.GetComponent<Text>(), af["nameeditt3"]);
		settext(nameedit.transform.Find("bg").Find("Button").Find("Text").gameObject.GetComponent<Text>(), af["nameeditbt"]);
		Button bt = nameedit.transform.Find("bg").Find("Button").gameObject.GetComponent<Button>();
		bt.onClick.AddListener(() => {playse1("page", "0"); entername();});
		
		// creatdone is reused here as the "name entered" flag: checkname runs until entername sets
		// it to true.
		creatdone = false;
		StartCoroutine(checkname());
		StartCoroutine(FadeIn(nameedit, 1));
	}
	
	/// <summary>
	/// Each frame, cuts the input field to three characters, so typing "ABCD" leaves "ABC". It
	/// needs ui_nameedit to exist until creatdone becomes true.
	/// </summary>
	IEnumerator checkname(){
		while (!creatdone)
		{
			GameObject inp = GameObject.Find("ui_nameedit").transform.Find("bg/InputField").gameObject;
			string name = inp.GetComponent<InputField>().text;
			if (name.Length > 3)
			{
				name = name.Substring(0,3);
				inp.GetComponent<InputField>().text = name;
			}
			yield return null;
		}
	}
	
	void entername()
	{
		mylog("entername");
		GameObject nameedit = GameObject.Find("ui_nameedit");
		string name = nameedit.transform.Find("bg").Find("InputField").GetComponent<InputField>().text;
		// Empty input is accepted only when a heroine name already exists, and in that case the
		// existing name is kept. Input longer than three characters is refused with an alert.
		if (name == string.Empty && sf["heroine_name"]== string.Empty)
		{
			showalert(af["wrongname1"]);
			return;
		}
		if (name.Length > 3)
		{
			showalert(af["wrongname2"]);
			return;
		}
		if (name == string.Empty)
		{
			name = sf["heroine_name"];
		}
		
		// Setting creatdone ends the checkname loop before the editor fades out. Interaction is
		// disabled so the button cannot be pressed twice during the fade, and readscript runs
		// afterwards.
		creatdone = true;
		if (name.Length > 3)
		{
			name = name.Substring(0,3);
		}
		sf["heroine_name"] = name;
		nameedit.GetComponent<CanvasGroup>().interactable = false;
		StartCoroutine(FadeOut(nameedit, 1, "readscript"));
		
	}
	
	void creat4cha(bool tomain = false)
	{
		mylog("creat4cha");
		// The tomain flag is read later by startgame, once the character setup has finished.
		if (tomain) {
			tf["tomain"]="1";
		}
		int i = 1;
		bool hasKeep = false;
		// Walks item1_1, item1_2 and so on until a key is empty; any entry other than "-1" is a
		// kept item. For example, "-1" then "7" finds a kept item at i=2. With a kept item the
		// player chooses between *usekeep and *creat4cha2.
		while (sf["item1_"+i]!=string.Empty)
		{
			if (sf["item1_"+i]!="-1")
			{
				hasKeep = true;
				break;
			}
			i++;
		}
		if (hasKeep)
		{
			showchoose(af["askusekeep"],"*usekeep","*creat4cha2");
		}else{
			
			creat4cha2();
		}
	}
	
	void creat4cha2()
	{
		// The heroine name goes through SerializeObject, so quotes and backslashes in it are
		// escaped; the language value is inserted as it stands. creat4cha1 handles the reply by
		// running calsf.
		string jsonstr = "{\"heroine_name\":"+JsonConvert.SerializeObject(sf["heroine_name"])+",\"la\":\""+mylanguage+"\"}";
		StartCoroutine(getpost("creatcha.php", true, "creat4cha1", "creat4cha2", "error_to_start", string.Empty, jsonstr));
	}
	
	void creat4cha1()
	{
		calsf();
	}
	
	void error_to_start()
	{
		// Resets the network error counter, shows the alert and returns to the title screen.
		neterror = 0;
		showalert(af["neterror"]);
		cleartostart();
	}
	
	void cleartostart()
	{
		// Clears the background key, then destroys every child of root and myui. Unity's Destroy
		// takes effect at the end of the frame, so childCount stays fixed while this index loop
		// runs.
		tf["bg"] = string.Empty;
		
		GameObject root = GameObject.Find("root");
		for (int i = 0; i < root.transform.childCount; ++i) {
			Destroy(root.transform.GetChild(i).gameObject);
		}
		
		root = GameObject.Find("myui");
		for (int i = 0; i < root.transform.childCount; ++i) {
			Destroy(root.transform.GetChild(i).gameObject);
		}
		
		showstart();
	}
	
/// <summary>
/// Does the same teardown as cleartostart but does not return to the title screen.
/// </summary>
void allclear()
	{
		tf["bg"] = string.Empty;
		
		GameObject root = GameObject.Find("root");
		for (int i = 0; i < root.transform.childCount; ++i) {
			Destroy(root.transform.GetChild(i).gameObject);
		}
		
		root = GameObject.Find("myui");
		for (int i = 0; i < root.transform.childCount; ++i) {
			Destroy(root.transform.GetChild(i).gameObject);
		}
	}
	
	void usekeep()
	{
		// Builds the kept-item picker. Enter starts disabled and the counter reads 0/3 until
		// something is picked.
		GameObject ui_keep = (GameObject)GameObject.Instantiate(myload("ui/ui_keep", typeof(GameObject)));
		ui_keep.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform myrt = ui_keep.GetComponent<RectTransform>();
		myrt.localScale = new Vector3(1, 1, 1);
		myrt.offsetMin = new Vector2(0, 0);
		myrt.offsetMax = new Vector2(0, 0);
		ui_keep.name = "ui_keep";
		
		settext(ui_keep.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["ui_itembt1"]);
		settext(ui_keep.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
		settext(ui_keep.transform.Find("enterbt/Text").gameObject.GetComponent<Text>(), af["ui_enter"]);
		settext(ui_keep.transform.Find("Image/Text").gameObject.GetComponent<Text>(), "0/3");
		settext(ui_keep.transform.Find("tipimage/Text").gameObject.GetComponent<Text>(), af["ui_manual_usekeep1"]);
		
		Button bt = ui_keep.transform.Find("enterbt").gameObject.GetComponent<Button>();
		bt.interactable = false;
		bt.onClick.RemoveAllListeners();
		bt.onClick.AddListener(() => {playse1("page", "0"); enterusekeep();});
		
		bt = ui_keep.transform.Find("backbt").gameObject.GetComponent<Button>();
		bt.interactable = true;
		bt.onClick.RemoveAllListeners();
		bt.onClick.AddListener(() => {playse1("page", "0"); disusekeep();});
		
		
		GameObject uicontent = ui_keep.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
		
		// Collects kept-item indices with the same scan as creat4cha, then adds one button per
		// item in reverse index order.
		List<int> keepnum = new List<int>();
		int i = 1;
		while (sf["item1_"+i]!=string.Empty)
		{
			if (sf["item1_"+i]!="-1")
			{
				keepnum.Add(i);
			}
			i++;
		}
		for(int j = keepnum.Count - 1; j >= 0; j--)
		{
			i = keepnum[j];
			GameObject clone3 = Instantiate<GameObject>((GameObject)myload("ui/ui_keep_bt", typeof(GameObject)));
			clone3.transform.SetParent(uicontent.transform);
			// The button name carries the item index, and Substring(9) removes the nine-character
			// "ui_keepbt" prefix to recover it. For example, "ui_keepbt12" gives "12".
			clone3.name = "ui_keepbt"+i;
			clone3.GetComponent<Button>().enabled = true;
			RectTransform rect = clone3.GetComponent<RectTransform>();
			rect.localScale = new Vector3(1, 1, 1);
			settext(clone3.transform.Find("Text0").gameObject.GetComponent<Text>(), af["keep"+sf["item1_"+i+"c"]]);
			settext(clone3.transform.Find("Text1").gameObject.GetComponent<Text>(), af["ui_item_bt1_t1"]);
			settext(clone3.transform.Find("Button/Text").gameObject.GetComponent<Text>(), sf["item1_"+i+"name"]);
			clone3.transform.Find("Image1").gameObject.GetComponent<Image>().sprite = (Sprite)myload("ui/keep"+sf["item1_"+i+"c"], typeof(Sprite));
			clone3.transform.Find("Image").gameObject.SetActive(false);
			Button mybt = clone3.gameObject.GetComponent<Button>();
			mybt.enabled = true;
			mybt.onClick.RemoveAllListeners();
			mybt.onClick.AddListener(() => {playse1("page", "0"); chooseusekeepbt(clone3.name.Substring(9));}); 
			mybt = clone3.transform.Find("Button").gameObject.GetComponent<Button>();
			mybt.onClick.RemoveAllListeners();
			// Copied into a local inside the loop, so each lambda keeps its own item id; i is
			// declared outside the loop and is reused.
			string temp = sf["item1_"+i];
			mybt.onClick.AddListener(() => showrecha(temp));
			
		}
		StartCoroutine(FadeIn(ui_keep, 0.3f));
	}
	
	void chooseusekeepbt(string num)
	{
		GameObject ui_keep = GameObject.Find("ui_keep");
		Transform uicontent = ui_keep.transform.Find("Image").Find("scrollrect").Find("content");
		GameObject uikeepbt = uicontent.Find("ui_keepbt"+num).gameObject;
		List<string> keepsel = new List<string>();
		int keepselc = 0;
		int max = 3;
		for (int i = 0; i < uicontent.childCount; i++)
		{
			Transform go = uicontent.GetChild(i);
			if (go.Find("Image").gameObject.active)
			{
				keepsel.Add(sf["item1_"+go.name.Substring(9)+"name"]);
				keepselc++;
			}
		}
		// Clicking a selected item removes it from the selection, and Enter stays enabled only
		// while at least one item remains selected.
		if (uikeepbt.transform.Find("Image").gameObject.active)
		{
			uikeepbt.transform.Find("Image").gameObject.SetActive(false);
			keepselc--;
			settext(ui_keep.transform.Find("Image").Find("Text").gameObject.GetComponent<Text>(), keepselc+"/"+max);
			if (keepselc > 0)
			{
				ui_keep.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable = true;
			}else{
				ui_keep.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable = false;
			}
			return;
		}
		// At three selections further picks are ignored. A pick whose name matches an item already
		// selected is refused with an alert; for example, with A and B selected, another A is
		// refused.
		if (max <= keepselc)
		{
			return;
		}
		
		for (int i = 0; i < keepsel.Count; i++)
		{
			if (sf["item1_"+num+"name"] == keepsel[i])
			{
				showalert(af["alert_samename"]);
				return;
			}
		}
		
		uikeepbt.transform.Find("Image").gameObject.SetActive(true);
		keepselc++;
		settext(ui_keep.transform.Find("Image").Find("Text").gameObject.GetComponent<Text>(), keepselc+"/"+max);
		if (keepselc > 0)
		{
			ui_keep.transform.Find("enterbt").gameObject.GetComponent<Button>().interactable = true;
		}
	}
	
	void enterusekeep()
	{
		gettro("38");
		GameObject ui_keep = GameObject.Find("ui_keep");
		Transform uicontent = ui_keep.transform.Find("Image").Find("scrollrect").Find("content");
		// Builds JSON from the selected buttons in child order, such as {"n0":3,"n1":5,"la":"en"};
		// the numbers are item indices, not names. It is kept in tf so enterusekeep1 can read it
		// when sending to usekeep.php.
		tf["tempitem"]="{";
		int keepselc = 0;
		for (int i = 0; i < uicontent.childCount; i++)
		{
			Transform go = uicontent.GetChild(i);
			if (go.Find("Image").gameObject.active)
			{
				tf["tempitem"] += "\"n"+keepselc+"\":"+go.name.Substring(9)+",";
				keepselc++;
			}
		}
		tf["tempitem"] += "\"la\":\""+mylanguage+"\"}";
		enterusekeep1();
	}
	
	void enterusekeep1()
	{
		StartCoroutine(getpost("usekeep.php", true, "disusekeep", "enterusekeep1", "error_to_start", string.Empty, tf["tempitem"]));
	}
	
	void disusekeep()
	{
		// Used both by the back button and after a successful usekeep request; the picker fades
		// out and then readscript runs.
		StartCoroutine(FadeOut(GameObject.Find("ui_keep"), 0.3f, "readscript"));
	}
	
	void showrecha(string temp)
	{
		mylog("showrecha_"+temp);
		// tf["temp"] holds the id for the later steps that run by callback. An id starting with
		// "fg" is shown directly. If sf already holds "c"+id+"_name", the character is built
		// locally; otherwise it is fetched through getrecha.php first.
		tf["temp"]=temp;
		if (temp.Length > 2 && temp.Substring(0,2) == "fg")
		{
			showchainfo();
		}
		else if (sf["c"+temp+"_name"] != string.Empty)
		{
			StartCoroutine(showrecha3());
		}
		else
		{
			showrecha1();
		}
	}
	
	void showrecha1()
	{
		StartCoroutine(getpost("getrecha.php", true, "showrecha2", "showrecha1", "error_to_start", string.Empty, tf["temp"]));
	}
	
	void showrecha2()
	{
		StartCoroutine(showrecha3());
	}
	
	IEnumerator showrecha3()
	{
		// Builds the character under the key "c"+id and waits for creatdone before showing its
		// card.
		creatdone = false;
		StartCoroutine(creatcha ("c"+tf["temp"]));
		while (!creatdone)
		{
			yield return null;
		}
		showchainfo();
	}
	
	string getname(string fg)
	{
		// Reverse lookup in fgtalk: returns the first name whose value matches, or an empty string
		// if none does.
		foreach(var pair in fgtalk) 
		{
			if(fg == pair.Value)
			{
				return pair.Key;
			}
		}
		return string.Empty;
	}
	
	void showchainfo()
	{
		StartCoroutine(showchainfo0());
	}
	
	string rehome(string ah1, string ah2, string chara="", string fori="", string type="")
	{
		// fori "1" returns the chara-specific text, and type "0" returns the shared text unless
		// chara is "12". Otherwise the two parts are joined. For example, ah1 "2" and ah2 "0" give
		// item 2 of the list in af["ah"] followed by item 0 of the list in af["ah2"] (both counted
		// from zero). Both numbers must be within the lengths of those lists.
		if (fori == "1")
		{
			return af["ahf"+chara];
		}
		if (type == "0" && chara!= "12")
		{
			return af["ahb"];
		}
		string[] ah = af["ah"].Split('、');
		string temp = ah[strtonum(ah1)];
		string[] ah0 = af["ah"+ah1].Split('、');
		string temp0 = ah0[strtonum(ah2)];
		return temp+temp0;
	}
	
	IEnumerator showchainfo0()
	{
		mylog("showchainfo0");
		
		
		// Keys for generated characters get a "c" prefix, while "fg" ids are used as they stand.
		// The prefix picks which card layout is filled in.
		string temp = "c"+tf["temp"];
		if (tf["temp"].StartsWith("fg"))
		{
			temp = tf["temp"];
		}
		
		GameObject chainfoimg = (GameObject)GameObject.Instantiate(myload("ui/ui_chainfoimg", typeof(GameObject)));
		if (temp.Substring(0,2) == "fg")
		{
			// The "fg" card shows only the picture, a name from getname and a story from af; the
			// type, home, meet and stat fields are removed.
			chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Panel").Find("Image").gameObject.GetComponent<Image>().sprite = getchas(temp);
			chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Panel").Find("Image").gameObject.GetComponent<Image>().SetNativeSize();
			chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Panel").Find("Image").GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_0").gameObject.GetComponent<Text>(), getname(temp));
			Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_1").gameObject);
			Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_3").gameObject);
			Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_4").gameObject);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_2").gameObject.GetComponent<Text>(), af[temp+"_story"]);
			Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text1").gameObject);
			Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text2").gameObject);
			Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text3").gameObject);
		}else{
			chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Panel").Find("Image").gameObject.GetComponent<Image>().sprite = getchas(temp);
			chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Panel").Find("Image").gameObject.GetComponent<Image>().SetNativeSize();
			chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Panel").Find("Image").GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_0").gameObject.GetComponent<Text>(), sf[temp+"_name"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_1").gameObject.GetComponent<Text>(), af["type"+sf[temp+"_type"]]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_2").gameObject.GetComponent<Text>(), sf[temp+"_story"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_3").gameObject.GetComponent<Text>(), rehome(sf[temp+"_ah1"], sf[temp+"_ah2"], sf[temp+"_chara"], sf[temp+"_fori"], sf[temp+"_type"])+af["ui_chainfotext3"]);
			// A meet value that is empty or "0" removes the meet line from the card.
			if (sf[temp+"_meet"]== string.Empty || sf[temp+"_meet"]=="0")
			{
				Destroy(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_4").gameObject);
			}else{
				settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text0_4").gameObject.GetComponent<Text>(), rechanum(strtonum(sf[temp+"_meet"]))+af["ui_chainfotext4"]);
			}
			
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text1").gameObject.GetComponent<Text>(), af["tag1"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text1").Find("Text").gameObject.GetComponent<Text>(), sf[temp+"_fame"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text2").gameObject.GetComponent<Text>(), af["tag2"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text2").Find("Text").gameObject.GetComponent<Text>(), sf[temp+"_commu"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text3").gameObject.GetComponent<Text>(), af["tag3"]);
			settext(chainfoimg.transform.Find("Canvas").Find("ui_chaimg").Find("Text3").Find("Text").gameObject.GetComponent<Text>(), sf[temp+"_knowledge"]);
		}
		Resources.UnloadUnusedAssets();
		
		// The card is drawn through its own camera into a screen-sized texture with a 24-bit depth
		// buffer and turned into a sprite. After that the camera's earlier target is restored, the
		// texture is released and the card is destroyed, so only the sprite is kept.
		Camera cc1 = chainfoimg.transform.Find("Camera").gameObject.GetComponent<Camera>();
		RenderTexture tr = cc1.targetTexture;
		
		RenderTexture bodyrt0 = new RenderTexture(Screen.width, Screen.height, 24);

		cc1.targetTexture = bodyrt0;
		cc1.Render();
		if (faceimg.ContainsKey(temp+"body"))
		{
			faceimg[temp+"body"] = null;
			faceimg.Remove(temp+"body");
		}
		
		Sprite chaface = Sprite.Create(getTexture2d(bodyrt0, "/fg1_hf9_temp.png"),new Rect(0,0,bodyrt0.width,bodyrt0.height),new Vector2(0.5f, 0.5f),100);
		yield return null;
		cc1.targetTexture = tr;
		bodyrt0.Release();
		
		Destroy(chainfoimg);
		
		
		// Shows the captured sprite in ui_chainfo at native size; tapping it closes the card.
		GameObject ui_chainfo = (GameObject)GameObject.Instantiate(myload("ui/ui_chainfo", typeof(GameObject)));
		ui_chainfo.transform.localPosition = new Vector3(0,0,0);
		ui_chainfo.transform.localScale = new Vector3(1,1,1);
		ui_chainfo.name = "ui_chainfo";
		
		ui_chainfo.transform.Find("Canvas").Find("button").Find("Image").gameObject.GetComponent<Image>().sprite = chaface;
		ui_chainfo.transform.Find("Canvas").Find("button").Find("Image").gameObject.GetComponent<Image>().SetNativeSize();
		
		Button bt = ui_chainfo.transform.Find("Canvas").Find("button").gameObject.GetComponent<Button>();
		bt.onClick.RemoveAllListeners();
		bt.onClick.AddListener(() => dischainfo());
		if (temp.Substring(0,2) == "fg")
		{
			ui_chainfo.transform.Find("Canvas").Find("button").Find("Button").gameObject.SetActive(false);
		}
		else
		{
			ui_chainfo.transform.Find("Canvas").Find("button").Find("Button").gameObject.SetActive(false);
		}
		StartCoroutine(FadeIn(ui_chainfo.transform.Find("Canvas").Find("button").gameObject, 0.3f));
	}
	
	void dischainfo()
	{
		// Fades out only the button and then destroys the whole ui_chainfo in dischainfo1.
		StartCoroutine(FadeOut(GameObject.Find("ui_chainfo").transform.Find("Canvas").Find("button").gameObject, 0.3f, "dischainfo1"));
	}
	
	void dischainfo1()
	{
		Destroy(GameObject.Find("ui_chainfo"));
	}
	
	bool cantin(int i)
	{
		// True when the act value of character i is "1", "2", "4" or "5"; any other value,
		// including empty, gives false.
		if (sf["cha"+i+"_act"] == "1" || sf["cha"+i+"_act"] == "2" || sf["cha"+i+"_act"] == "4" || sf["cha"+i+"_act"] == "5")
		{
			return true;
		}
		return false;
	}
	
}
