/*
 * Builds the info-history pages, the room choice menu, a character's profile card and rank list,
 * and the two button columns shown inside a room. All data comes from string dictionaries. `sf`
 * holds per-character and record values, `af` holds display texts, and `tf` holds temporary values
 * passed between calls. `showroom` stores the chosen character number in `tf["tempnum1"]`, which
 * `showfginfo`, `showrelist` and `intoroom` read. `intoroom` copies it into `tf["tempnum"]`, which
 * is then sent to intoroom.php and read by `showroombt`. Panels are created from prefabs, found
 * again by their object names, and shown or removed through the `FadeIn`/`FadeOut` coroutines.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System;
using UnityEngine.Purchasing;
public partial class gamestart : MonoBehaviour {

	/// <summary>
	/// Switches the ui_info panel to the history view: it relabels and moves its two buttons, makes
	/// bt2 return to `showinfo1`, and builds page buttons when the records exceed one page.
	/// </summary>
	private void showinfo2(){
		mylog("showinfo2");
		// 残影画面の履歴を見る
		GameObject clone1 = GameObject.Find("ui_info");
		settext(clone1.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_infobt2"]);
		settext(clone1.transform.Find("bt2/Text").gameObject.GetComponent<Text>(),af["ui_infobt1"]);
		settext(clone1.transform.Find("backbt/Text").gameObject.GetComponent<Text>(),af["ui_back"]);
		
		clone1.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-210,-165);
		clone1.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-495,-153);

		// Each button's listeners are cleared before one is added, so calling this again does not
		// stack a second handler on the same button.
		Button thisButton = clone1.transform.Find("backbt").gameObject.GetComponent<Button>();
		(thisButton.onClick).RemoveAllListeners();
		thisButton.onClick.AddListener (delegate() {
			playse1("page","0",false);
			disinfo();
		});
		
		thisButton = clone1.transform.Find("bt2").gameObject.GetComponent<Button>();
		(thisButton.onClick).RemoveAllListeners();
		thisButton.onClick.AddListener (delegate() {
			playse1("page","0",false);
			showinfo1();
		});

		// Counts consecutive records from re1t up to the first empty text. `total1` ends one past
		// the last record, so records re1t..re7t stop the loop at 8, and any gap ends the count
		// there.
		int total1=1;
		for(;sf["re"+total1+"t"]!=string.Empty;total1++){}
		// Up to 50 records (total1 up to 51) fit one page, so the page selector is hidden and
		// page 1 is shown directly.
		if(total1<=51){
			clone1.transform.Find("Image1").gameObject.SetActive(false);
			showinfo2_1(1,1);
		}else{
			clone1.transform.Find("Image1").gameObject.SetActive(true);
			GameObject content = clone1.transform.Find("Image1/scrollrect/content").gameObject;
			// Number of 50-record pages, where total1-1 is the record count. Example: 120 records
			// give (121-2)/50+1 = 3 pages; exactly 100 give (101-2)/50+1 = 2.
			int all1 = (total1-2)/50+1;
			// Page buttons are added from the highest page down. Each one is named ui_infobtb plus
			// its page number, and its click handler reads that number back from the name.
			for (int i = all1; i >= 1; i--){
				int aa1 = i*50;
				int aa2 = aa1-49;
				// Page 3, for example, is labelled "101-150" followed by the `ui_infobtt2` text.
				string text1 = aa2+"-"+aa1+af["ui_infobtt2"];
				GameObject clone3 = (GameObject)Instantiate (myload("ui/ui_infobtb",typeof(GameObject)));
				clone3.transform.SetParent (content.transform);
				clone3.name = "ui_infobtb"+i;
				RectTransform rect = clone3.GetComponent<RectTransform> ();
				rect.localScale = new Vector3 (1f, 1f, 1F);
				settext(clone3.transform.Find("Text").gameObject.GetComponent<Text>(),text1);
				thisButton = clone3.GetComponent<Button>();
				(thisButton.onClick).RemoveAllListeners();
				thisButton.onClick.AddListener (delegate() {
					playse1("page","0",false);
					// `Substring(10)` skips the ten characters of "ui_infobtb", leaving only the
					// page number.
					showinfo2_1(strtonum(clone3.name.Substring(10)),all1);
				});
			}
			// Opens on the last page, the one holding the highest-numbered records.
			showinfo2_1(all1,all1);
		}
	}
	/// <summary>
	/// Shows page `num` with records `num*50` down to `num*50-49`, highest first; page 2 lists 100
	/// down to 51. The button of the shown page is disabled and the others enabled, so the current
	/// page cannot be picked again.
	/// </summary>
	private void showinfo2_1(int num,int max){
		// 残影画面の履歴を見る
		int aa1 = num*50;
		int aa2 = aa1-49;
		GameObject clone1 = GameObject.Find("ui_info");
		for (int i = 1; i <= max; i++){
			// When there is only one page no page buttons were created, so `Find` returns null and
			// nothing is changed.
			if (GameObject.Find("ui_infobtb"+i)){
				if(i==num){
					GameObject.Find("ui_infobtb"+i).GetComponent<Button>().interactable = false;
				}else{
					GameObject.Find("ui_infobtb"+i).GetComponent<Button>().interactable = true;
				}
			}
		}
		GameObject content = clone1.transform.Find("Image/scrollrect/content").gameObject;
		// Removes the rows of the previously shown page. Unity destroys objects at the end of the
		// frame, so `childCount` stays the same while this loop runs.
		for (int i = 0; i < content.transform.childCount; i++) {
			Destroy (content.transform.GetChild(i).gameObject);
		}
		// Scrolls the list back to its top for the new page.
		content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		for (int i = aa1; i >= aa2; i--){
			// Slots past the last record on the final page are empty and are skipped.
			if(sf["re"+i+"t"]!=string.Empty){
				GameObject clone3 = (GameObject)Instantiate (myload("ui/ui_info_bt1",typeof(GameObject)));
				clone3.transform.SetParent (content.transform);
				clone3.name = "ui_infobt"+i;
				RectTransform rect = clone3.GetComponent<RectTransform> ();
				rect.localScale = new Vector3 (1f, 1f, 1F);
				string text1 = rechanum(i);
				// Row height allows one line per 22 characters plus the header line. A
				// 50-character text gives 50/22+1 = 3 lines, then (3+1)*60+20 = 260.
				int num2 = sf["re"+i+"t"].Length/22+1;
				num2 = (num2+1)*60+20;
				settext(clone3.transform.Find("Text").gameObject.GetComponent<Text>(),af["ui_infobtt1"]+text1+af["ui_infobtt2"]+"\r\n"+sf["re"+i+"t"]);
				rect.sizeDelta = new Vector2(rect.sizeDelta.x,num2);
				// A record with a "re{i}c" value gets a button that passes that value to
				// `showrecha`; otherwise the button is destroyed. The value is copied into `temp1`
				// first, so each row's handler keeps its own record's value.
				if(sf["re"+i+"c"]!=string.Empty){
					settext(clone3.transform.Find("Button").Find("Text").gameObject.GetComponent<Text>(),af["ui_infobtbt"]);
					Button thisButton = clone3.transform.Find("Button").gameObject.GetComponent<Button> ();
					(thisButton.onClick).RemoveAllListeners();
					string temp1 = sf["re"+i+"c"];
					thisButton.onClick.AddListener (delegate() {
						showrecha(temp1);
					});
				}else{
					Destroy(clone3.transform.Find("Button").gameObject);
				}
			}
		}
	}
	/// <summary>
	/// Unlike the other fades in this file, this one passes "showmain" to `FadeOut` instead of an
	/// empty string.
	/// </summary>
	private void disinfo(){
		StartCoroutine (FadeOut (GameObject.Find ("ui_info"), 0.3f, "showmain", 0f, 0f, true));
	}
	/// <summary>
	/// Stores the character number as a string for the later handlers. It then shows two choices,
	/// entering the room and viewing the profile, or only the profile when `cantin` is true. The
	/// two lists run in parallel, each label paired with a handler name.
	/// </summary>
	private void showroom(int num,bool cantin){
		tf["tempnum1"] = numtostr(num);
		List<string> list1,list2;
		if(cantin==false){
			list1 = new List<string>{af["ui_roombt2"],af["ui_roombt1"]};
			list2 = new List<string>{"intoroom","showfginfo"};
		}else{
			list1 = new List<string>{af["ui_roombt1"]};
			list2 = new List<string>{"showfginfo"};
		}
		showlistbt(list1,list2,false,string.Empty,num);
	}
	/// <summary>
	/// Builds the profile card for the character in `tf["tempnum1"]`. Number "4" uses its own
	/// prefab filled with fixed `af` texts, which switch to `feel1` and `poet_info1` once
	/// `sf["poetend1"]` is "2". Every other number reads its "cha{n}_..." fields from `sf`.
	/// </summary>
	private void showfginfo(){
		disblankbt();
		string temp1 = tf["tempnum1"];
		if(temp1=="4"){
			GameObject clone1 = (GameObject)Instantiate (myload("ui/ui_fginfo4",typeof(GameObject)));
			clone1.transform.SetParent (myui.transform);
			Resources.UnloadUnusedAssets ();
			RectTransform rect = clone1.GetComponent<RectTransform> ();
			rect.localScale = new Vector3 (1f, 1f, 1F);
			rect.localPosition = new Vector3 (0f, 0f, 0F);
			// Zero offsets make the panel fill the area set by its anchors inside `myui`.
			rect.offsetMin = new Vector2 (0, 0);
			rect.offsetMax = new Vector2 (0, 0);
			clone1.name = "ui_fginfo";

			settext(clone1.transform.Find("Text1").gameObject.GetComponent<Text>(),af["tag7"]);
			settext(clone1.transform.Find("Text2").gameObject.GetComponent<Text>(),af["tag8"]);
			settext(clone1.transform.Find("Text3").gameObject.GetComponent<Text>(),af["tag16"]);
			settext(clone1.transform.Find("Text12").gameObject.GetComponent<Text>(),af["tag9"]);
			
			// 設定
			settext(clone1.transform.Find("Text1/Text").gameObject.GetComponent<Text>(),af["poet_name"]);
			settext(clone1.transform.Find("Text2/Text").gameObject.GetComponent<Text>(),af["poet_type"]);
			settext(clone1.transform.Find("Text3/Text").gameObject.GetComponent<Text>(),af["poet_info"]);
			settext(clone1.transform.Find("Text12/Text").gameObject.GetComponent<Text>(),af["feel4"]);
			
			
			if(sf["poetend1"]=="2"){
				settext(clone1.transform.Find("Text12/Text").gameObject.GetComponent<Text>(),af["feel1"]);
				settext(clone1.transform.Find("Text3/Text").gameObject.GetComponent<Text>(),af["poet_info1"]);
			}
			
			Button thisButton = clone1.GetComponent<Button>();
			(thisButton.onClick).RemoveAllListeners();
			thisButton.onClick.AddListener (delegate() {
				disfginfo();
			});

			StartCoroutine (FadeIn (clone1, 0.3f, string.Empty, 0f, 0f, false));
		}else{
			GameObject clone1 = (GameObject)Instantiate (myload("ui/ui_fginfo",typeof(GameObject)));
			clone1.transform.SetParent (myui.transform);
			Resources.UnloadUnusedAssets ();
			RectTransform rect = clone1.GetComponent<RectTransform> ();
			rect.localScale = new Vector3 (1f, 1f, 1F);
			rect.localPosition = new Vector3 (0f, 0f, 0F);
			rect.offsetMin = new Vector2 (0, 0);
			rect.offsetMax = new Vector2 (0, 0);
			clone1.name = "ui_fginfo";
			// title
			settext(clone1.transform.Find("Text1").gameObject.GetComponent<Text>(),af["tag7"]);
			settext(clone1.transform.Find("Text2").gameObject.GetComponent<Text>(),af["tag8"]);
			settext(clone1.transform.Find("Text3").gameObject.GetComponent<Text>(),af["tag5"]);
			settext(clone1.transform.Find("Text4").gameObject.GetComponent<Text>(),af["tag1"]);
			settext(clone1.transform.Find("Text5").gameObject.GetComponent<Text>(),af["tag2"]);
			settext(clone1.transform.Find("Text6").gameObject.GetComponent<Text>(),af["tag3"]);
			settext(clone1.transform.Find("Text7").gameObject.GetComponent<Text>(),af["tag6"]);
			settext(clone1.transform.Find("Text8").gameObject.GetComponent<Text>(),af["tag4"]);
			settext(clone1.transform.Find("Text9").gameObject.GetComponent<Text>(),af["tag10"]);
			settext(clone1.transform.Find("Text10").gameObject.GetComponent<Text>(),af["tag11"]);
			settext(clone1.transform.Find("Text11").gameObject.GetComponent<Text>(),af["tag12"]);
			settext(clone1.transform.Find("Text12").gameObject.GetComponent<Text>(),af["tag9"]);
			settext(clone1.transform.Find("Text13").gameObject.GetComponent<Text>(),af["tag14"]);
			settext(clone1.transform.Find("Text14").gameObject.GetComponent<Text>(),af["tag15"]);

			// 設定
			settext(clone1.transform.Find("Text14/Text").gameObject.GetComponent<Text>(),rehome(sf["cha"+temp1+"_ah1"],sf["cha"+temp1+"_ah2"],sf["cha"+temp1+"_chara"],sf["cha"+temp1+"_fori"],sf["cha"+temp1+"_type"]));
			settext(clone1.transform.Find("Button/Text").gameObject.GetComponent<Text>(),af["relist"]);
			settext(clone1.transform.Find("Text1/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_name"]);
			// The type text is looked up in `af` under "type" followed by the stored type value.
			settext(clone1.transform.Find("Text2/Text").gameObject.GetComponent<Text>(),af["type"+sf["cha"+temp1+"_type"]]);
			settext(clone1.transform.Find("Text3/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_money"]);
			settext(clone1.transform.Find("Text4/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_fame"]);
			// Values of 999 or more are drawn in white with a dark outline. The matching bar below
			// is also forced full.
			if(strtonum(sf["cha"+temp1+"_fame"])>=999){
				clone1.transform.Find("Text4/Text").gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 255);;
				clone1.transform.Find("Text4/Text").gameObject.GetComponent<Outline>().effectColor = new Color32(96, 77, 77, 255);;
			}
			settext(clone1.transform.Find("Text5/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_commu"]);
			if(strtonum(sf["cha"+temp1+"_commu"])>=999){
				clone1.transform.Find("Text5/Text").gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 255);;
				clone1.transform.Find("Text5/Text").gameObject.GetComponent<Outline>().effectColor = new Color32(96, 77, 77, 255);;
			}
			settext(clone1.transform.Find("Text6/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_knowledge"]);
			if(strtonum(sf["cha"+temp1+"_knowledge"])>=999){
				clone1.transform.Find("Text6/Text").gameObject.GetComponent<Text>().color = new Color32(255, 255, 255, 255);;
				clone1.transform.Find("Text6/Text").gameObject.GetComponent<Outline>().effectColor = new Color32(96, 77, 77, 255);;
			}
			settext(clone1.transform.Find("Text7/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_enyi"]);
			settext(clone1.transform.Find("Text8/Text").gameObject.GetComponent<Text>(),sf["cha"+temp1+"_tired"]);
			settext(clone1.transform.Find("Text13/Text").gameObject.GetComponent<Text>(),reheight(sf["cha"+temp1+"_height"]));
			
			// The like text stays "???" until game1lo is "2". Likes 0–2 show `like1`, 3–6 show
			// `like2`, and 7 or more show `like3`. The same rule is repeated for games 2 and 3.
			string temp2 = "???";
			if(sf["cha"+temp1+"_game1lo"]=="2"){
				int a1 = strtonum(sf["cha"+temp1+"_game1like"]);
				if(a1<3){
					temp2 = af["like1"];
				}else if(a1<7){
					temp2 = af["like2"];
				}else{
					temp2 = af["like3"];
				}
			}
			settext(clone1.transform.Find("Text9/Text").gameObject.GetComponent<Text>(),temp2);
			
			temp2 = "???";
			if(sf["cha"+temp1+"_game2lo"]=="2"){
				int a1 = strtonum(sf["cha"+temp1+"_game2like"]);
				if(a1<3){
					temp2 = af["like1"];
				}else if(a1<7){
					temp2 = af["like2"];
				}else{
					temp2 = af["like3"];
				}
			}
			settext(clone1.transform.Find("Text10/Text").gameObject.GetComponent<Text>(),temp2);
			
			temp2 = "???";
			if(sf["cha"+temp1+"_game3lo"]=="2"){
				int a1 = strtonum(sf["cha"+temp1+"_game3like"]);
				if(a1<3){
					temp2 = af["like1"];
				}else if(a1<7){
					temp2 = af["like2"];
				}else{
					temp2 = af["like3"];
				}
			}
			settext(clone1.transform.Find("Text11/Text").gameObject.GetComponent<Text>(),temp2);
			temp2 = af["feel1"];
			// Feel value mapping: up to 5 shows `feel1`, 6–15 `feel2`, 16–28 `feel3`, 29–40
			// `feel4`, and above 40 `feel5`.
			int temp3 = strtonum(sf["cha"+temp1+"_feel"]);
			if(temp3<=5){
				temp2 = af["feel1"];
			}else if(temp3<=15){
				temp2 = af["feel2"];
			}else if(temp3<=28){
				temp2 = af["feel3"];
			}else if(temp3<=40){
				temp2 = af["feel4"];
			}else{
				temp2 = af["feel5"];
			}
			settext(clone1.transform.Find("Text12/Text").gameObject.GetComponent<Text>(),temp2);
			
			// An empty exp value is written back into `sf` as "0" before it is parsed, so the
			// stored field changes as well as the display.
			if(sf["cha"+temp1+"_game1exp"]==string.Empty){
				sf["cha"+temp1+"_game1exp"]="0";
			}
			// The fame bar fills by exp divided by `reexp` of the current fame; at fame 100 the
			// divisor is 163. The commu bar uses the same rule, while the knowledge bar divides by
			// the fixed `af["game3exp"]` value.
			float temp4 = strtonumf(sf["cha"+temp1+"_game1exp"])/reexp(strtonum(sf["cha"+temp1+"_fame"]));
			clone1.transform.Find("Text4/Image/Image").gameObject.GetComponent<Image>().fillAmount = temp4;
			if(strtonum(sf["cha"+temp1+"_fame"])>=999){
				clone1.transform.Find("Text4/Image/Image").gameObject.GetComponent<Image>().fillAmount = 1;
			}
			if(sf["cha"+temp1+"_game2exp"]==string.Empty){
				sf["cha"+temp1+"_game2exp"]="0";
			}
			temp4 = strtonumf(sf["cha"+temp1+"_game2exp"])/reexp(strtonum(sf["cha"+temp1+"_commu"]));
			clone1.transform.Find("Text5/Image/Image").gameObject.GetComponent<Image>().fillAmount = temp4;
			if(strtonum(sf["cha"+temp1+"_commu"])>=999){
				clone1.transform.Find("Text5/Image/Image").gameObject.GetComponent<Image>().fillAmount = 1;
			}
			if(sf["cha"+temp1+"_game3exp"]==string.Empty){
				sf["cha"+temp1+"_game3exp"]="0";
			}
			temp4 = strtonumf(sf["cha"+temp1+"_game3exp"])/strtonumf(af["game3exp"]);
			clone1.transform.Find("Text6/Image/Image").gameObject.GetComponent<Image>().fillAmount = temp4;
			if(strtonum(sf["cha"+temp1+"_knowledge"])>=999){
				clone1.transform.Find("Text6/Image/Image").gameObject.GetComponent<Image>().fillAmount = 1;
			}
			
			Button thisButton = clone1.GetComponent<Button>();
			(thisButton.onClick).RemoveAllListeners();
			thisButton.onClick.AddListener (delegate() {
				disfginfo();
			});
			// The card's inner button opens the rank list on top of the card. Clicking the card
			// itself fades it out.
			thisButton = clone1.transform.Find("Button").gameObject.GetComponent<Button>();
			(thisButton.onClick).RemoveAllListeners();
			thisButton.onClick.AddListener (delegate() {
				showrelist();
			});
			
			StartCoroutine (FadeIn (clone1, 0.3f, string.Empty, 0f, 0f, false));
		}
	}
	/// <summary>
	/// Overlays a list of nine rank texts, `game1rank0` to `game1rank8`, for the character in
	/// `tf["tempnum1"]`. A rank whose "e1" flag is "2" is drawn in a warm colour; the others are
	/// drawn in semi-transparent grey.
	/// </summary>
	private void showrelist(){
		string temp1 = tf["tempnum1"];
		GameObject clone1 = (GameObject)Instantiate (myload("ui/ui_relist",typeof(GameObject)));
		clone1.transform.SetParent (myui.transform);
		Resources.UnloadUnusedAssets ();
		RectTransform rect = clone1.GetComponent<RectTransform> ();
		rect.localScale = new Vector3 (1f, 1f, 1F);
		rect.localPosition = new Vector3 (0f, 0f, 0F);
		rect.offsetMin = new Vector2 (0, 0);
		rect.offsetMax = new Vector2 (0, 0);
		clone1.name = "ui_relist";
		settext(clone1.transform.Find("backbt/Text").gameObject.GetComponent<Text>(),af["ui_back"]);
		settext(clone1.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["relist"]);
		Button thisButton = clone1.transform.Find("backbt").gameObject.GetComponent<Button>();
		(thisButton.onClick).RemoveAllListeners();
		thisButton.onClick.AddListener (delegate() {
			disrelist();
		});
		GameObject content = clone1.transform.Find("Image/scrollrect/content").gameObject;
		// Clears any children the prefab's content already holds before the rows are added.
		for (int i = 0; i < content.transform.childCount; i++) {
			Destroy (content.transform.GetChild(i).gameObject);
		}
		for (int i = 0; i <= 8; i++){
			GameObject clone3 = (GameObject)Instantiate (myload("ui/ui_relistbt",typeof(GameObject)));
			clone3.transform.SetParent (content.transform);
			clone3.name = "ui_itembt"+i;
			RectTransform rect1 = clone3.GetComponent<RectTransform> ();
			rect1.localScale = new Vector3 (1f, 1f, 1F);
			settext(clone3.GetComponent<Text>(),af["game1rank"+i]);
			if(sf["cha"+temp1+"_game1rank"+i+"e1"]=="2"){
				clone3.GetComponent<Text>().color = new Color32(255, 238, 184, 255);
			}else{
				clone3.GetComponent<Text>().color = new Color32(221, 221, 221, 192);
			}
		}
		StartCoroutine (FadeIn (clone1, 0.3f, string.Empty, 0f, 0f, false));
	}
	private void disrelist(){
		StartCoroutine (FadeOut (GameObject.Find ("ui_relist"), 0.3f, string.Empty, 0f, 0f, true));
	}
	/// <summary>
	/// Gives the exp needed at a level: 1200·3^(x/100−1.5) minus 100·log10(max(x,100)), floored to
	/// a multiple of 10, then integer-divided by 3. For x=100: 692.8−200 = 492.8, giving 490, then
	/// 163. A negative x is made positive and 0 is treated as 1, which gives 10.
	/// </summary>
	private int reexp(int x){
		if(x<0){
			x = -x;
		}
		if(x==0){
			x = 1;
		}
		double d1 = 1200*Math.Pow(3,(x/100f)-1.5f);
		// `Math.Max` keeps the log term at 200 for every level up to 100, so only the power term
		// changes there.
		double d2 = 100*Math.Log10(Math.Max(x,100));
		int i1 = (int)Math.Floor((d1-d2)/10)*10;
		i1 = i1/3;
		return i1;
	}
	private void disfginfo(){
		StartCoroutine (FadeOut (GameObject.Find ("ui_fginfo"), 0.3f, string.Empty, 0f, 0f, true));
	}

	/// <summary>
	/// Copies the selection into `tf["tempnum"]`, the key the room code reads. It then fades out
	/// the main and system panels and passes the method name `intoroom0` to the background fade.
	/// </summary>
	private void intoroom(){
		tf["tempnum"] = tf["tempnum1"];
		disblankbt();
		StartCoroutine (FadeOut (GameObject.Find ("ui_main"), 0.3f, string.Empty, 0f, 0f, true));
		StartCoroutine (FadeOut (GameObject.Find ("ui_sys"), 0.3f, string.Empty, 361, 0f, true));
		distop();
		StartCoroutine (fadeoutbg("intoroom0",0.8f));
	}
	private void intoroom0(){
		// Requests intoroom.php through `getpost`, sending the selected character number.
		StartCoroutine(getpost ("intoroom.php", true, "readevent1", "intoroom0", "error_to_start", string.Empty, tf ["tempnum"],false));
	}

	private void intoroom3(){
		playbgm("bgm2");
		showtop0();
		showroombt();
	}
	/// <summary>
	/// Creates two transparent copies of the ui_sys1 prefab, anchored 361 to the right and 361 to
	/// the left, and fills them with buttons. `si1` and `si2` count filled slots, so buttons stack
	/// without gaps when optional ones are left out. Character "4" gets only three buttons on the
	/// right panel, with its music chosen by `poetend1`.
	/// </summary>
	private void showroombt(){
		onmomo = true;
		StartCoroutine (fgFadeWhite("cha",0.3f,string.Empty));
		StartCoroutine (fgFadeWhite("fg_poet",0.3f,string.Empty));
		
		GameObject obj2 = (GameObject)Instantiate (myload("ui/ui_sys1",typeof(GameObject)));
		obj2.transform.SetParent (myui.transform);
		RectTransform rect = obj2.GetComponent<RectTransform> ();
		rect.localScale = new Vector3 (1f, 1f, 1F);
		rect.offsetMax = new Vector2 (0, 0);
		rect.offsetMin = new Vector2 (0, 0);
		rect.anchoredPosition = new Vector2 (361, 0);
		// The right panel is named ui_sys, the name `intoroom` later looks up to fade it out. The
		// left one is named ui_sys1.
		obj2.name = "ui_sys";
		obj2.GetComponent<CanvasGroup> ().alpha = 0f;
		
		GameObject obj3 = (GameObject)Instantiate (myload("ui/ui_sys1",typeof(GameObject)));
		obj3.transform.SetParent (myui.transform);
		rect = obj3.GetComponent<RectTransform> ();
		rect.localScale = new Vector3 (1f, 1f, 1F);
		rect.offsetMax = new Vector2 (0, 0);
		rect.offsetMin = new Vector2 (0, 0);
		rect.anchoredPosition = new Vector2 (-361, 0);
		obj3.name = "ui_sys1";
		obj3.GetComponent<CanvasGroup> ().alpha = 0f;


		if(tf["tempnum"]=="4"){
			if(sf["poetend1"]=="2"){
				playbgm("bgm7");
			}else{
				playbgm("bgm4");
			}
			int si1 = 0;
			
			//「交流」ボタン
			addsysbt(obj2,si1,af["ui_sysbt4"],"gopoettalk");
			si1 ++;
			//「商品棚」ボタン
			addsysbt(obj2,si1,af["ui_sysbt11"],"gopoetshop");
			si1 ++;
			//「戻る」ボタン
			addsysbt(obj2,si1,af["ui_sysbt12"],"gomain");
		}else{
			//左置き
			int si1 = 0;
			//アクション
			addsysbt(obj2,si1,af["ui_sysbt4"],"gotalk");
			si1 ++;
			// The money and book buttons are offered only while that character's daily flag is not
			// "1".
			if(sf["cha"+tf["tempnum"]+"_daymoney"]!="1"){
				//「娘の小遣いを渡す」ボタン
				addsysbt(obj2,si1,af["ui_sysbt5"],"gosendmoney");
				si1 ++;
			}
			if(sf["cha"+tf["tempnum"]+"_daybook"]!="1"){
				//「本を渡す」ボタン
				addsysbt(obj2,si1,af["ui_sysbt6"],"gosendbook");
				si1 ++;
			}
			//右置き
			int si2 = 0;
			//プロフィール
			tf["tempnum1"] = tf["tempnum"];
			addsysbt1(obj3,si2,af["ui_sysbt3"],"showfginfo");
			si2 ++;
			//「ミニゲーム1」ボタン
			if(checkcangame1()){
				addsysbt1(obj3,si2,af["ui_sysbt7"],"gogame1");
				si2 ++;
			}
			//「ミニゲーム2」ボタン
			if(checkcangame2()){
				addsysbt1(obj3,si2,af["ui_sysbt8"],"gogame2");
				si2 ++;
			}
			//-------------以下下詰めリスト----------------
			//「ゲーム1を教える」ボタン
			if(sf["cha"+tf["tempnum"]+"_game1mag2"]==string.Empty){
				addsysbt(obj2,si1,af["ui_sysbt9"],"gopregame1");
				si1 ++;
			}
			//「ゲーム2を教える」ボタン
			if(sf["cha"+tf["tempnum"]+"_game2mag2"]==string.Empty){
				addsysbt(obj2,si1,af["ui_sysbt10"],"gopregame2");
				si1 ++;
			}
			//「戻る」ボタン
			addsysbt1(obj3,si2,af["ui_sysbt12"],"gomain");

		}
		// Each panel gets the opposite of its anchored x as the fade offset.
		StartCoroutine (FadeIn (obj2, 0.3f, string.Empty, -361, 0f, false));
		StartCoroutine (FadeIn (obj3, 0.3f, string.Empty, 361, 0f, false));
	}
}
