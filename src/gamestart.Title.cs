/*
 * Builds the title panel and the account, terms, reward and outdated-version overlays, each
 * instantiated from a Resources prefab under myui or myalert and found again later by its
 * GameObject name. The title's fade-in leads to a version check, and its buttons open login, the
 * website, the reward list or a language switch. The login and sign-up panels replace each other,
 * check the typed email and password, and post an MD5 hash of the password with _uuid. On success
 * they save the account in PlayerPrefs and refresh rewards. While either account panel is open,
 * the title panel stays non-interactive until the fade-out in dislogin finishes.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public partial class gamestart : MonoBehaviour {

	/// <summary>
	/// Creates the title panel, fills its labels from af, shows the reward badge and wires each
	/// button. Every handler plays a sound before acting.
	/// </summary>
	private void showstart4() {
		GameObject clone = Instantiate((GameObject)myload("ui/ui_opg1", typeof(GameObject)));
		clone.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rt = clone.GetComponent<RectTransform>();
		rt.localScale = new Vector3(1, 1, 1);
		rt.localPosition = new Vector3(0, 0, 0);
		// Zero offsets make the rect fill its anchor box in the parent, so the panel covers
		// whatever area its prefab anchors define.
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
		// The name is a lookup key: showlogin, showsignin, dislogin1 and checkreward1 all find
		// this panel with GameObject.Find("ui_opg1").
		clone.name = "ui_opg1";
		settext (clone.transform.Find ("vtext").gameObject.GetComponent<Text>(), " v" + Application.version + " ©2018 by Meldavex Networks");
		settext(clone.transform.Find("opbt0/Button/Text").gameObject.GetComponent<Text>(), af["opbt0"]);
		settext(clone.transform.Find("opbt1/Text").gameObject.GetComponent<Text>(), af["opbt1"]);
		settext(clone.transform.Find("opbt4/Text").gameObject.GetComponent<Text>(), af["opbt4"]);
		// The badge on opbt3 shows the reward count from sf["num"]. A count of zero or below only
		// hides it through alpha, so the button itself stays clickable. checkreward1 repeats the
		// same rule when the count is refreshed.
		if (strtonum(sf["num"]) <= 0) {
			clone.transform.Find("opbt3/Image").gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		} else {
			clone.transform.Find("opbt3/Image").gameObject.GetComponent<CanvasGroup>().alpha = 1f;
			settext(clone.transform.Find("opbt3/Image/Text").gameObject.GetComponent<Text>(), sf["num"]);
		}
		Button mybt = clone.transform.Find("opbt0/Button").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("opbt", "0");
			disstart();
		});
		mybt = clone.transform.Find("opbt1").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			showlogin();
		});
		mybt = clone.transform.Find("opbt2").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			showwebsite();
		});
		mybt = clone.transform.Find("opbt3").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			showreward();
		});
		mybt = clone.transform.Find("opbt4").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			changelan();
		});
		// FadeIn receives the method name showstart5, and that is the only way the version check
		// is reached here.
		StartCoroutine(FadeIn(clone, 0.5f, "showstart5"));
	}

	/// <summary>
	/// Shows the update dialog only when the version in af["version1"] is greater than
	/// Application.version. Both are compared as integers scaled by 1000, so "1.23" against "1.2"
	/// gives 1230 &gt; 1200 and the dialog appears. Any digits past the third decimal place are
	/// dropped by the cast.
	/// </summary>
	private void showstart5() {
		int tempversion;
		tempversion =(int)(strtonumf(af["version1"])*1000);
		int myversion;
		myversion = (int)(strtonumf(Application.version) * 1000);
		if (tempversion>myversion) {
			// An earlier dialog with the same name is removed first, so Find by name never matches
			// a stale copy.
			if (GameObject.Find("ui_wrongver")) {
				Destroy(GameObject.Find("ui_wrongver"));
			}
			GameObject clone = Instantiate((GameObject)myload("ui/ui_wrongver", typeof(GameObject)));
			clone.transform.SetParent(myalert.transform);
			Resources.UnloadUnusedAssets();
			clone.transform.localScale = new Vector3(1, 1, 1);
			clone.transform.localPosition = new Vector3(0, 0, 0);
			RectTransform rt = clone.GetComponent<RectTransform>();
			rt.offsetMax = new Vector2(0, 0);
			rt.offsetMin = new Vector2(0, 0);
			clone.name = "ui_wrongver";
			settext(clone.transform.Find("button/Image/Text").gameObject.GetComponent<Text>(), af["newver"]);
			settext(clone.transform.Find("button/Button/Text").gameObject.GetComponent<Text>(), af["newverbt"]);
			// The outer button only closes the dialog. The nested one also opens a store page.
			Button mybt = clone.transform.Find ("button").gameObject.GetComponent<Button> ();
			mybt.onClick.RemoveAllListeners ();
			mybt.onClick.AddListener (delegate {
				StartCoroutine(FadeOut (clone, 0.3f, string.Empty));
			});
			mybt = clone.transform.Find("button/Button").gameObject.GetComponent<Button>();
			mybt.onClick.RemoveAllListeners();
			mybt.onClick.AddListener(delegate {
				StartCoroutine(FadeOut (clone, 0.3f, string.Empty));
				// Android and every platform other than iPhone use the same page, and iPhone uses
				// its own store link.
				if(Application.platform == RuntimePlatform.Android){
					Application.OpenURL ("http://www.game-studio.example/mm/");
				}else if(Application.platform == RuntimePlatform.IPhonePlayer){
					Application.OpenURL ("https://itunes.apple.com/cn/app/idYOUR_APP_ID?mt=8");
				}else{
					Application.OpenURL ("http://www.game-studio.example/mm/");
				}
			});
			StartCoroutine(FadeIn(clone, 0.3f, string.Empty));
		}
	}

	/// <summary>
	/// Toggles between exactly two language codes. Any stored value other than "CHS/" switches to
	/// "CHS/". The choice is saved before allclear and afset run, so the saved value already
	/// matches when they start.
	/// </summary>
	private void changelan() {
		if (mylanguage == "CHS/") {
			mylanguage = "CHZ/";
		} else {
			mylanguage = "CHS/";
		}
		PlayerPrefs.SetString ("mylanguage", mylanguage);
		PlayerPrefs.Save ();
		allclear ();
		afset ();
	}

	/// <summary>
	/// Opens the login panel over the title. When al is false the call comes from the sign-up
	/// panel: the login panel appears at once without a fade, and the sign-up panel is destroyed,
	/// so the two panels swap places in one step.
	/// </summary>
	private void showlogin(bool al = true) {
		mylog ("showlogin");
		GameObject.Find ("ui_opg1").GetComponent<CanvasGroup> ().interactable = false;
		GameObject clone = Instantiate((GameObject)myload("ui/ui_login", typeof(GameObject)));
		clone.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rt = clone.GetComponent<RectTransform>();
		float tempscale = 1f;
		// On screens at least twice as wide as tall, such as 2160×1080 with an aspect of 2.0, the
		// panel is shrunk to 80% of its size.
		if(Camera.main.aspect>=2f){
			tempscale = 0.8f;
		}
		rt.localScale = new Vector3(tempscale, tempscale, 1);
		rt.localPosition = new Vector3(0, 0, 0);
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
		clone.name = "ui_login";
		settext(clone.transform.Find("bg/inputtext1").gameObject.GetComponent<Text>(), af["loginbginput1"]);
		settext(clone.transform.Find("bg/inputtext2").gameObject.GetComponent<Text>(), af["loginbginput2"]);
		settext(clone.transform.Find("bg/Text1").gameObject.GetComponent<Text>(), af["loginbgtext1"]);
		settext(clone.transform.Find("bg/bt1/Text").gameObject.GetComponent<Text>(), af["ui_cancel"]);
		settext(clone.transform.Find("bg/bt2/Text").gameObject.GetComponent<Text>(), af["ui_enter"]);
		settext(clone.transform.Find("bg/bt3/Text").gameObject.GetComponent<Text>(), af["loginbgbt3"]);
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["loginbt1"]);
		settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(), af["loginbt2"]);
		// The placeholder shows the saved username, which is empty when no account is stored.
		settext(clone.transform.Find("bg/inputtext1/InputField/Placeholder").gameObject.GetComponent<Text>(), _username);
		Button mybt = clone.transform.Find ("bt2").gameObject.GetComponent<Button> ();
		// The sign-up button only works when no account is saved. When an account exists, the
		// button is destroyed instead of left inactive.
		if (_username == string.Empty) {
			mybt.onClick.AddListener (delegate {
				playse1("page", "0");
				showsignin();
			});
		} else {
			Destroy(clone.transform.Find("bt2").gameObject);
		}
		mybt = clone.transform.Find("bg/bt1").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			dislogin();
		});
		mybt = clone.transform.Find("bg/bt2").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			StartCoroutine(enterlogin());
		});
		mybt = clone.transform.Find("bg/bt3").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			changepw();
		});
		if (al) {
			StartCoroutine(FadeIn(clone, 0.3f, string.Empty));
		} else {
			clone.GetComponent<CanvasGroup>().alpha = 1f;
			Destroy(GameObject.Find("ui_signin"));
		}
	}

	/// <summary>
	/// Opens the sign-up panel, which has a third field for repeating the password. Its bt2 calls
	/// showlogin(false) to switch back to login. The login panel is destroyed at the end, so only
	/// one account panel exists at a time and dislogin can find whichever one is present.
	/// </summary>
	private void showsignin() {
		mylog ("showsignin");
		GameObject.Find ("ui_opg1").GetComponent<CanvasGroup> ().interactable = false;
		GameObject clone = Instantiate((GameObject)myload("ui/ui_signin", typeof(GameObject)));
		clone.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rt = clone.GetComponent<RectTransform>();
		float tempscale = 1f;
		if(Camera.main.aspect>=2f){
			tempscale = 0.8f;
		}
		rt.localScale = new Vector3(tempscale, tempscale, 1);
		rt.localPosition = new Vector3(0, 0, 0);
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
		clone.name = "ui_signin";
		settext(clone.transform.Find("bg/inputtext1").gameObject.GetComponent<Text>(), af["loginbginput1"]);
		settext(clone.transform.Find("bg/inputtext2").gameObject.GetComponent<Text>(), af["loginbginput2"]);
		settext(clone.transform.Find("bg/inputtext3").gameObject.GetComponent<Text>(), af["loginbginput3"]);
		settext(clone.transform.Find("bg/Text1").gameObject.GetComponent<Text>(), af["signinbgtext1"]);
		settext(clone.transform.Find("bg/bt1/Text").gameObject.GetComponent<Text>(), af["ui_cancel"]);
		settext(clone.transform.Find("bg/bt2/Text").gameObject.GetComponent<Text>(), af["loginbgbt2"]);
		settext(clone.transform.Find("bg/bt3/Text").gameObject.GetComponent<Text>(), af["loginbgbt4"]);
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["loginbt2"]);
		settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(), af["loginbt1"]);
		Button mybt = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			showlogin(false);
		});
		mybt = clone.transform.Find("bg/bt1").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			dislogin();
		});
		mybt = clone.transform.Find("bg/bt2").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			StartCoroutine(entersignin());
		});
		mybt = clone.transform.Find("bg/bt3").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			showservice();
		});
		Destroy (GameObject.Find ("ui_login"));
	}

	/// <summary>
	/// Shows the terms text in a scrolling panel. The height of the text box is estimated from a
	/// character count rather than measured from the laid-out text.
	/// </summary>
	private void showservice() {
		mylog ("showservice");
		GameObject clone = Instantiate((GameObject)myload("ui/ui_service", typeof(GameObject)));
		clone.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rt = clone.GetComponent<RectTransform>();
		rt.localScale = new Vector3(1, 1, 1);
		rt.localPosition = new Vector3(0, 0, 0);
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
		clone.name = "ui_service";
		settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(), af["loginbgbt4"]);

		Text mytext = clone.transform.Find("Image/scrollrect/Text").gameObject.GetComponent<Text>();
		string mytext2 = af["ui_service"];
		settext(mytext, mytext2);
		rt = mytext.gameObject.GetComponent<RectTransform>();
		rt.localScale = new Vector3(1, 1, 1);
		int i = 0;
		int tt3 = 0;
		int tt4 = 0;
		// Counts lines by treating a newline as a line break and wrapping every 10 other
		// characters. Twelve plain characters give tt4 = 1, because the wrap only happens on the
		// 11th character and the last partial line is not counted.
		for (; i < mytext2.Length; i++) {
			if (mytext2[i] == '\n') {
				tt3 = 0;
				tt4++;
			} else {
				if (tt3 >= 10) {
					tt3 = 0;
					tt4++;
				}
				tt3++;
			}
		}
		// The height is 78 per counted line plus ten extra lines and 10 more, so tt4 = 1 becomes
		// (1+10)*78+10 = 868. Only the height changes, and the width is kept.
		tt4 = (tt4 + 10) * 78 + 10;
		rt.sizeDelta = new Vector2 (rt.sizeDelta.x, tt4);
		Button mybt = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			StartCoroutine(FadeOut (GameObject.Find ("ui_service"), 0.3f, string.Empty));
		});
		StartCoroutine(FadeIn(clone, 0.3f, string.Empty));
	}

	/// <summary>
	/// Closes whichever account panel exists, trying login first. FadeOut receives "dislogin1",
	/// which makes the title panel interactive again once the panel is gone.
	/// </summary>
	private void dislogin() {
		GameObject myObj = GameObject.Find("ui_login");
		if (!myObj) {
			myObj = GameObject.Find ("ui_signin");
		}
		StartCoroutine(FadeOut (myObj, 0.4f, "dislogin1"));
	}

	private void dislogin1() {
		GameObject.Find ("ui_opg1").GetComponent<CanvasGroup> ().interactable = true;
	}

	/// <summary>
	/// Checks the fields in a fixed order: empty email, then empty password, then the email
	/// pattern. Only the first failure is reported, and nothing is sent to the server until all
	/// three checks pass.
	/// </summary>
	IEnumerator enterlogin() {
		mylog ("enterlogin");
		GameObject clone = GameObject.Find ("ui_login");
		string myusername = clone.transform.Find("bg/inputtext1/InputField").GetComponent<InputField>().text;
		string mypw = clone.transform.Find("bg/inputtext2/InputField").GetComponent<InputField>().text;
		string emailexpression = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
		if (myusername == string.Empty) {
			showalert (af["wrongpw2"], string.Empty);
		} else if (mypw == string.Empty) {
			showalert (af["wrongpw3"], string.Empty);
		} else if (!System.Text.RegularExpressions.Regex.IsMatch(myusername, emailexpression)) {
			showalert (af["wrongpw4"], string.Empty);
		} else {
			// From here on only the MD5 hex of the password is used. It is both sent to the server
			// and stored in PlayerPrefs and _pw.
			mypw = Md5Sum (mypw);
			mylog (myusername);
			string url = rooturl + "login.php";
			WWWForm form = new WWWForm ();
			form.AddField ("username", myusername);
			form.AddField ("pw", mypw);
			form.AddField ("uuid", _uuid);
			WWW www = new WWW (url, form);
			showwaiticon ();
			// Waits for the reply while the wait icon is shown. The icon is hidden before the
			// reply is inspected, whatever the result.
			yield return www;
			diswaiticon ();
			mylog (www.text);
			// A reply containing "html" is treated as a page-level failure with its own message.
			// Only the exact text "13" counts as success, and any other reply shows wrongpw7.
			if (www.text.IndexOf ("html") != -1) {
				showalert (af["wrongpw6"], string.Empty);
			} else if (www.text == "13") {
				PlayerPrefs.SetString ("username", myusername);
				PlayerPrefs.SetString ("pw", mypw);
				_username = myusername;
				_pw = mypw;
				PlayerPrefs.Save ();
				showalert (af["loginc"], string.Empty);
				dislogin ();
				checkreward ();
			} else {
				showalert (af["wrongpw7"], string.Empty);
			}
		}
	}

	/// <summary>
	/// Requests the reward list through getpost. The name checkreward1 is passed as the handler,
	/// and checkreward1 reads the result from tf["sf"].
	/// </summary>
	private void checkreward(){
		StartCoroutine (getpost ("getreward.php", false, "checkreward1", "checkreward", string.Empty, string.Empty, string.Empty));
	}

	private void checkreward1(){
		// Replaces the values in sf with the JSON object stored in tf["sf"], then redraws the
		// title badge with the same rule as showstart4. The title panel must still exist for this
		// to work.
		Dictionary<string, string> tempdic= JsonConvert.DeserializeObject<Dictionary<string, string>>(tf ["sf"]);
		sf.setvalues (tempdic);
		GameObject myObj = GameObject.Find ("ui_opg1");
		if (strtonum(sf["num"]) <= 0) {
			myObj.transform.Find("opbt3/Image").gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		} else {
			myObj.transform.Find("opbt3/Image").gameObject.GetComponent<CanvasGroup>().alpha = 1f;
			settext(myObj.transform.Find("opbt3/Image/Text").gameObject.GetComponent<Text>(), sf["num"]);
		}
	}

	/// <summary>
	/// Uses the saved username when there is one, and otherwise the email typed into the login
	/// panel. With neither, it shows changepwf and sends nothing.
	/// </summary>
	private void changepw() {
		string myusername = _username;
		if (myusername == string.Empty) {
			myusername = GameObject.Find ("ui_login").transform.Find ("bg/inputtext1/InputField").gameObject.GetComponent<InputField> ().text;
		}
		if (myusername == string.Empty) {
			showalert (af["changepwf"], string.Empty);
			return;
		}
		StartCoroutine (getpost ("changepw.php", false, "changepw1", "changepw", "error_to_start", string.Empty, myusername));
	}

	private void changepw1(){
		showalert (af["changepw"], string.Empty);
	}

	/// <summary>
	/// Sign-up first requires the two password fields to match. On a mismatch, both fields are
	/// cleared so the user must type them again. After that it applies the same empty-field and
	/// email checks as login.
	/// </summary>
	IEnumerator entersignin() {
		mylog ("entersignin");
		GameObject clone = GameObject.Find ("ui_signin");
		string myusername = clone.transform.Find("bg/inputtext1/InputField").GetComponent<InputField>().text;
		string mypw = clone.transform.Find("bg/inputtext2/InputField").GetComponent<InputField>().text;
		string mypw2 = clone.transform.Find("bg/inputtext3/InputField").GetComponent<InputField>().text;
		string emailexpression = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
		if (mypw != mypw2) {
			showalert (af["wrongpw1"], string.Empty);
			clone.transform.Find ("bg/inputtext2/InputField").GetComponent<InputField> ().text = string.Empty;
			clone.transform.Find ("bg/inputtext3/InputField").GetComponent<InputField> ().text = string.Empty;
		} else if (myusername == string.Empty) {
			showalert (af["wrongpw2"], string.Empty);
		} else if (mypw == string.Empty) {
			showalert (af["wrongpw3"], string.Empty);
		} else if (!System.Text.RegularExpressions.Regex.IsMatch(myusername, emailexpression)) {
			showalert (af["wrongpw4"], string.Empty);
		} else {
			mypw = Md5Sum (mypw);
			mylog (myusername);
			string url = rooturl + "signin.php";
			WWWForm form = new WWWForm ();
			form.AddField ("username", myusername);
			form.AddField ("pw", mypw);
			form.AddField ("uuid", _uuid);
			WWW www = new WWW (url, form);
			showwaiticon ();
			yield return www;
			diswaiticon ();
			mylog (www.text);
			// Reply handling matches enterlogin except for the messages. A rejected sign-up shows
			// wrongpw5, and success shows signinc.
			if (www.text.IndexOf ("html") != -1) {
				showalert (af["wrongpw6"], string.Empty);
			} else if (www.text == "13") {
				PlayerPrefs.SetString ("username", myusername);
				PlayerPrefs.SetString ("pw", mypw);
				_username = myusername;
				_pw = mypw;
				PlayerPrefs.Save ();
				showalert (af["signinc"], string.Empty);
				checkreward ();
				dislogin ();
			} else {
				showalert (af["wrongpw5"], string.Empty);
			}
		}
	}

	private void showwebsite() {
		mylog ("showwebsite");
		Application.OpenURL ("http://www.game-studio.example/mm/");
	}

	/// <summary>
	/// Builds the reward panel, then showreward0 fills it. showreward0 finds the panel by name, so
	/// it needs the name set first.
	/// </summary>
	private void showreward() {
		mylog ("showreward");
		GameObject clone = Instantiate((GameObject)myload("ui/ui_reward", typeof(GameObject)));
		clone.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform rt = clone.GetComponent<RectTransform>();
		rt.localScale = new Vector3(1, 1, 1);
		rt.localPosition = new Vector3(0, 0, 0);
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
		clone.name = "ui_reward";
		showreward0 ();
		settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(), af["ui_back"]);
		Button mybt = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
		mybt.onClick.RemoveAllListeners();
		mybt.onClick.AddListener(delegate {
			playse1("page", "0");
			disreward();
		});
		StartCoroutine(FadeIn(clone, 0.3f, string.Empty));
	}

	/// <summary>
	/// Removes the existing entries, then creates one button for each reward r0 to r(num-1) in sf.
	/// Each entry is a JSON object with the fields title, text, sqlid, type and id_c. With num at
	/// zero or below, the list stays empty.
	/// </summary>
	private void showreward0(){
		Transform ct = GameObject.Find ("ui_reward").transform.Find ("Image/scrollrect/content");
		for (int i=0; i<ct.childCount; i++) {
			Destroy (ct.transform.GetChild (i).gameObject);
		}
		int tempnum = strtonum (sf ["num"]);
		for (int i = 0; i < tempnum; i++) {
			GameObject clone = (GameObject) Instantiate (myload ("ui/ui_reward_bt", typeof(GameObject)));
			clone.transform.SetParent(ct);
			clone.GetComponent<Button> ().enabled = true;
			RectTransform rt = clone.GetComponent<RectTransform> ();
			rt.localScale = new Vector3 (1, 1, 1);
			Dictionary<string,string> tempdic = JsonConvert.DeserializeObject<Dictionary<string,string>>(sf ["r" + i]);
			settext (clone.transform.Find ("Text0").gameObject.GetComponent<Text> (), tempdic["title"]);
			settext (clone.transform.Find ("Text1").gameObject.GetComponent<Text> (), tempdic["text"]);
			clone.transform.Find ("Image").gameObject.SetActive (false);
			// The prefix "ui_itembt" is 9 characters long, so Substring(9) in the click handler
			// gives back the sqlid. For example, sqlid "42" makes "ui_itembt42", and the handler
			// passes "42" on.
			clone.name = "ui_itembt" + tempdic["sqlid"];
			// Type "0" loads the sprite "ui/keep" plus id_c, type "1" loads "ui/" plus id_c, and
			// any other type keeps the prefab's sprite.
			if (tempdic ["type"] == "0") {
				clone.transform.Find ("Image1").gameObject.GetComponent<Image> ().sprite = (Sprite)myload ("ui/keep" + tempdic ["id_c"], typeof(Sprite));
			}
			if (tempdic ["type"] == "1") {
				clone.transform.Find ("Image1").gameObject.GetComponent<Image> ().sprite = (Sprite)myload ("ui/" + tempdic ["id_c"], typeof(Sprite));
			}
			Button mybt = clone.gameObject.GetComponent<Button> ();
			mybt.onClick.RemoveAllListeners ();
			mybt.onClick.AddListener(delegate {
				playse1("page", "0");
				getreward(clone.name.Substring(9));
			});
		}
	}

	/// <summary>
	/// Shows the Image child of the clicked entry, which showreward0 hid. It then stores the id in
	/// tf["tempitem"], because getreward1 takes no argument and reads the id from there.
	/// </summary>
	private void getreward(string num){
		GameObject.Find ("ui_reward").transform.Find ("Image/scrollrect/content/ui_itembt" + num + "/Image").gameObject.SetActive (true);
		tf ["tempitem"] = num;
		getreward1 ();
	}

	/// <summary>
	/// Posts the stored reward id to the server and passes "getreward2" as the name of the handler.
	/// </summary>
	private void getreward1(){
		StartCoroutine (getpost ("getreward0.php", false, "getreward2", "getreward1", "error_to_start", string.Empty, tf ["tempitem"]));
	}
}
