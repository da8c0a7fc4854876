/*
 * Drives a Unity scene. Start loads saved settings from PlayerPrefs, stores defaults on first run,
 * sets the bgm and se1 volumes and then calls afset. Update shows a quit prompt when the Android
 * back key is pressed, plays a particle at the pointer, and, while onmomo is set, picks a
 * character region by 2D raycast. getpost handles one request at a time through the ongetpost
 * flag. It posts identity fields to rooturl plus a page, moves rooturl through rooturls when
 * replies are slow, and passes the reply text to getpost1, which either merges it into sf or
 * counts the failure. The remaining methods build alert, yes/no and select prefabs under myalert
 * or myui, play sounds, animate the money and fish counters, and format dates according to
 * mylanguage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using Newtonsoft.Json;

public partial class gamestart : MonoBehaviour {
	/// <summary>
	/// Read in Start and sent with every getpost and pickerr form.
	/// </summary>
	string _uuid=string.Empty,_username=string.Empty,_pw=string.Empty;
	/// <summary>
	/// _postid is sent with each request unless postidc is set, and rises by one after each
	/// successful reply. _chanum is the upper bound used by rechaarr. For _se and _music, 2 means
	/// audible and any other value mutes the source.
	/// </summary>
	int _postid=1,_chanum=3,_se=2,_music=2;
	public Font font2;
	string _bgm;
	int scriptnum;
	public GameObject myalert,myui;
	bool onmomo;
	/// <summary>
	/// Counts consecutive failed replies in getpost1. It is reset by a success and after the
	/// no-network alert at 10.
	/// </summary>
	int neterror;
	/// <summary>
	/// True while a getpost request is in flight; later calls wait frame by frame until it clears.
	/// </summary>
	bool ongetpost;
	bool onmacro;
	bool creatdone;
	Dictionary<string,string> fgtalk = new Dictionary<string,string>();
	Dictionary<string,Sprite> bodysprite = new Dictionary<string,Sprite>();
	Dictionary<string,Sprite> facesprite = new Dictionary<string,Sprite>();
	Dictionary<string,Sprite> hairsprite = new Dictionary<string,Sprite>();
	Dictionary<string,Sprite> fgsprite = new Dictionary<string,Sprite>();
	Dictionary<string,string> fgstorage = new Dictionary<string,string>();
	Dictionary<string,Sprite> faceimg = new Dictionary<string,Sprite>();
	string chtext=string.Empty,cuttext=string.Empty;
	float lx=-6,rx=6,fx=8;
	int gametouch=0,addt,tempn;
	List<bool> game1list = new List<bool>();
	int game1ontouch=0;
	bool noskip=true;
	int gametime;
	bool wait=true;
	/// <summary>
	/// Starts at the first entry and is advanced cyclically by getpost and getpost1.
	/// </summary>
	string rooturl = rooturls[0];

    void Start()
    {

    	_uuid = PlayerPrefs.GetString("uuid");
    	_username = PlayerPrefs.GetString("username");
    	_pw = PlayerPrefs.GetString("pw");
    	_se = PlayerPrefs.GetInt("se");
    	_music = PlayerPrefs.GetInt("music");

    	mylanguage = PlayerPrefs.GetString("mylanguage");


    	// PlayerPrefs returns 0 for a missing key, so a first run stores 2, meaning on.
    	if(_se==0){
    		_se=2;
    		PlayerPrefs.SetInt("se",_se);
    		PlayerPrefs.Save();
    	}
    	if(_music==0){
    		_music=2;
    		PlayerPrefs.SetInt("music",_music);
    		PlayerPrefs.Save();
    	}
    	if(_uuid==string.Empty){
    		_uuid = SystemInfo.deviceUniqueIdentifier;
    		PlayerPrefs.SetString("uuid",_uuid);
    		PlayerPrefs.Save();
    	}
    	if(mylanguage==string.Empty){
    		mylanguage = "CHZ/";
    		PlayerPrefs.SetString("mylanguage",mylanguage);
    		PlayerPrefs.Save();
    	}
    	if(_music==2){
    		GameObject.Find("bgm").GetComponent<AudioSource>().volume=1;
    	}else{
    		GameObject.Find("bgm").GetComponent<AudioSource>().volume=0;
    	}
    	if(_se==2){
    		GameObject.Find("se1").GetComponent<AudioSource>().volume=1;
    	}else{
    		GameObject.Find("se1").GetComponent<AudioSource>().volume=0;
    	}


    	// On Android, a false result from androidc1.IsCorrect() ends Start here, after the volumes
    	// are set, so afset never runs.
    	if(Application.platform==RuntimePlatform.Android&&!androidc1.IsCorrect()){
    		return;
    	}


    	afset();
    }

    /// <summary>
    /// Generates up to 100 codes, each "A" plus 11 digits from truncating Random.Range(0,9.99f).
    /// Spaces are inserted at index 4 and then 9, so "A12345678901" becomes "A123 4567 8901". Codes
    /// matching a line of CHS/actnum, or generated earlier in the loop, are dropped. The new codes
    /// are printed with and without spaces.
    /// </summary>
    void rannum(){


    	List<string> oarr = new List<string>();
    	List<string> newarr = new List<string>();

    	TextAsset content_asset = (TextAsset)Resources.Load(@"CHS/actnum", typeof(TextAsset));
		string[] texts = Regex.Split(content_asset.text, "\n", RegexOptions.IgnoreCase); 
		foreach (string s in texts)
		{	
			oarr.Add(s);
		}
		print(oarr.Count);

    	string temp;
    	for(var i=0;i<100;i++){
    		temp = "A";
    		for(var i1 = 0;i1<11;i1++){
    			float rann = Random.Range(0,9.99f);
    			int rann1 = (int)rann;
    			temp += rann1;
    		}
    		temp = temp.Insert(4," ");
    		temp = temp.Insert(9," ");
    		bool exists=false;
    		foreach(string o in oarr){
    			if(o==temp){
    				exists=true;
    				break;
    			}
    		}
    		if(!exists){
    			oarr.Add(temp);
    			newarr.Add(temp);
    		}
    	}
    	string newtext=string.Empty;
    	foreach(string o in newarr){
    		newtext+=o+"\n";
    	}
    	print(newtext);

    	newtext = newtext.Replace(" ",string.Empty);
    	print(newtext);
	}

	static void mylog(object temp){
	}

	void closegame(){
		Application.Quit();
	}


    void Update()
    {
    	if(Application.platform==RuntimePlatform.Android){
    		if(Input.GetKeyDown(KeyCode.Escape)){

    			showchoose(af["ui_escape"],"closegame",string.Empty,true);
    		}
    	}

    	// GetMouseButton is true on every frame the button or touch is held, so the particle
    	// follows the pointer.
    	if(Input.GetMouseButton(0)){

	    	//タッチ位置の座標を取得する
	        Vector3 currentTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	        currentTouchPosition.z = 0;
	        GameObject tempobj = GameObject.Find("touchp");
	        tempobj.transform.localPosition = currentTouchPosition;
	        tempobj.GetComponent<ParticleSystem>().Play();

	        bool isok=false;
	        // On mobile the UI test uses the first touch's finger id; on other platforms it uses
	        // the mouse pointer.
	        if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer){
	        	if(!EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)){
	        		isok = true;
	        	}
	        }else{
	        	if(!EventSystem.current.IsPointerOverGameObject()){
	        		isok = true;
	        	}
	        }

			// Runs only when the pointer is not over UI and onmomo is set. The hit collider's name
			// selects the region: either hair box gives "hair", labox or rabox gives "hand", and
			// any unlisted name is ignored.
			if(isok&&onmomo){
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit2D hit = Physics2D.Raycast (ray.origin, ray.direction);
				if (hit && hit.collider != null) {
					mylog(hit.transform.name);
					if(hit.transform.name=="fhairbox"||hit.transform.name=="bhairbox"){
						showmomo("hair");
					}else if(hit.transform.name=="labox"||hit.transform.name=="rabox"){
						showmomo("hand");
					}else if(hit.transform.name=="facebox"){
						showmomo("face");
					}else if(hit.transform.name=="bodybox"){
						showmomo("body");
					}
				}
			}

		}
	}

	/// <summary>
	/// An empty string gives 0; any other text goes to int.Parse, which throws on non-numeric
	/// input.
	/// </summary>
	public static int strtonum(string text){
		if(text==string.Empty){
			return 0;
		}
		return int.Parse(text);
	}

	public static float strtonumf(string text){
		if(text==string.Empty){
			return 0;
		}
		return float.Parse(text);
	}

	public static string numtostr(int num){
		return num.ToString();
	}

	public static string numftostr(float num){
		return num.ToString();
	}

	/// <summary>
	/// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, so 0x0a becomes
	/// "0a".
	/// </summary>
	public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
 
        // MD5CryptoServiceProviderクラスのComputeHashメソッドでハッシュを計算する
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
 
        // バイト型配列を16進数の文字列に変換する
        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
 
        return hashString.PadLeft(32, '0');
    }



	IEnumerator getbundle(string name,string bname){
		string path = rooturl+name;
		UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(path);
		yield return uwr.SendWebRequest();
		// A failed download retries after a second, starting a new coroutine per failure.
		if (uwr.isNetworkError || uwr.isHttpError) { 
			yield return new WaitForSeconds(1f);
			StartCoroutine(getbundle(name,bname));
		} 
		
		uwr.Dispose();
	}

	/// <summary>
	/// Under CHS/ the Text gets font2; other languages keep the font already on the component.
	/// </summary>
	void settext(Text tobj,string text0){

    	if(mylanguage=="CHS/"){
    		tobj.font = font2;
    	}
		tobj.text = text0;
    }

    /// <summary>
    /// Waits up to timeout seconds before giving up. Any reply slower than timer1 moves rooturl to
    /// the next entry, even when it succeeds. mycheck.php raises both limits to 10 seconds.
    /// </summary>
    public IEnumerator getpost(string url,bool savesf=true,string func="",string funcre="",string funcwrong="",string withsf="",string data="",bool postidc=false){

		float timeout = 6;
		float timer1 = 2f;


		if(url=="mycheck.php"){
			timeout = 10;
			timer1 = 10f;
		}

		url = rooturl+url;
		mylog("getpost"+url);
		// When checknet fails, no request is sent and only funcwrong, if non-empty, is called by
		// name.
		if(checknet()){
			while(ongetpost){
				yield return null;
			}
			ongetpost = true;
			WWWForm sum = new WWWForm();


			sum.AddField("uuid",_uuid);
			sum.AddField("username",_username);
			sum.AddField("pw",_pw);
			sum.AddField("version",Application.version);
			sum.AddField("la",mylanguage);
			string plan = "pc";
			if(Application.platform==RuntimePlatform.Android){
				plan = "android";
			}else if(Application.platform==RuntimePlatform.IPhonePlayer){
				plan = "ios";
			}
			sum.AddField("plan",plan);
			
			// postidc sends -1 in place of the running _postid.
			if(postidc){
				sum.AddField("postid",-1);
			}else{
				sum.AddField("postid",_postid);
			}


			if(withsf!=string.Empty){
				sum.AddField("sf",withsf);
			}
			if(data!=string.Empty){
				sum.AddField("data",data);
			}

			WWW ww = new WWW(url, sum);

			showwaiticon();

			float timer=0f;
			bool failed = false;
			// Time.deltaTime accumulates each frame. Once it passes timeout, the WWW is disposed
			// and the attempt counts as failed.
			while(!ww.isDone){
				if(timer>timeout){
					failed = true;
					ww.Dispose();
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}
			// The current rooturl moves to the next entry and wraps around. With three entries,
			// index 2 goes to index 0.
			if(timer>timer1&&rooturls.Length>1){
				for(var i=0;i<rooturls.Length;i++){
					if(rooturl==rooturls[i]){
						int temp2 = i+1;
						if(temp2>=rooturls.Length){
							temp2=0;
						}
						rooturl = rooturls[temp2];
						break;
					}
				}
			}

			diswaiticon();ongetpost = false;

			string re = string.Empty;

			// The timeout text contains "html", so getpost1 takes the error branch for it.
			if(failed==true){
				mylog("timeout");
				re = "htmltimeout"+rooturl;
			}else{

				mylog(ww.text);
				re = ww.text;
				ww.Dispose();
			}

			getpost1(func,funcre,re,savesf);

		}else{
			if(funcwrong!=string.Empty){
				this.SendMessage(funcwrong);
			}
		}
	}
	/// <summary>
	/// A reply counts as success only if it is non-empty and contains no "html" substring.
	/// </summary>
	void getpost1(string func,string funcre,string temp,bool savesf=true){
		if(temp!=string.Empty&&temp.IndexOf("html")==-1){

			neterror = 0;


			// A reply of exactly "13" shows netusererror and calls cleartostart, unless the caller
			// is disandroidact.
			if(temp=="13"&&func!="disandroidact"){
				showalert(af["netusererror"]);
				cleartostart();
				return;
			}
			_postid+=1;
			mylog(_postid);
			tf["nocha"] = string.Empty;

			// The reply must parse as a flat JSON object of strings. Each pair overwrites the
			// matching sf key, and then sf.clearupdata() runs.
			if(savesf){
				Dictionary<string,string> temp1 = JsonConvert.DeserializeObject<Dictionary<string,string>>(temp);
				foreach(KeyValuePair<string,string> pair in temp1){
					sf[pair.Key] = pair.Value;
				}
				sf.clearupdata();
			}
			
			// The raw reply is stored in tf["sf"] before func is sent, so the handler can read it.
			if(func!=string.Empty){
				tf["sf"] = temp;
				this.SendMessage(func);
			}

		}else{


			// A 404 page also advances rooturl in the same wrapping way as a slow reply.
			if(temp.IndexOf("404 Not Found")!=-1&&rooturls.Length>1){
				for(var i=0;i<rooturls.Length;i++){
					if(rooturl==rooturls[i]){
						int temp2 = i+1;
						if(temp2>=rooturls.Length){
							temp2=0;
						}
						rooturl = rooturls[temp2];
						break;
					}
				}
			}


			mylog("neterror"+neterror);
			// The check runs before the increment. Failures 1 to 10 raise neterror from 0 to 10,
			// so the eleventh consecutive failure shows the nonet text. It then retries afset if
			// func was afset1, or otherwise calls cleartostart, and funcre is not sent.
			if(neterror>=10){
				TextAsset content_asset = (TextAsset)Resources.Load(mylanguage+"nonet", typeof(TextAsset));
				showalert(content_asset.text);
				neterror=0;
				if(func=="afset1"){
					afset();
					return;
				}else{
					cleartostart();
				}
				return;
			}
			// Only the first failure of each run is reported through pickerr.
			if(neterror==0){
				StartCoroutine(pickerr(temp));
			}
			neterror++;
			
			if(funcre!=string.Empty){
				this.SendMessage(funcre);
			}
			
		}

	}

	/// <summary>
	/// Posts the failing reply text with the user's identity; the response is discarded.
	/// </summary>
	IEnumerator pickerr(string temp){
		WWWForm sum = new WWWForm();
		sum.AddField("uuid",_uuid);
		sum.AddField("username",_username);
		sum.AddField("data",temp);
		sum.AddField("version",Application.version);

		string url = rooturl+"pickerr.php";
		WWW ww = new WWW(url, sum);
		yield return ww;
		ww.Dispose();
	}

	/// <summary>
	/// Only NotReachable counts as offline. The alert is skipped when af["nonetwork"] is empty.
	/// </summary>
	public bool checknet(){
		if(Application.internetReachability==NetworkReachability.NotReachable){
			mylog("no network");
			if(af["nonetwork"]!=string.Empty){
				showalert(af["nonetwork"]);
			}
			return false;
		}
		mylog("network");
		return true;
	}

	IEnumerator waittime(float time){
		mylog("wait"+time);
		// scriptnum is captured before the wait, so readscript resumes at the position current
		// when the wait began.
		var nn = scriptnum;
		yield return new WaitForSeconds(time);
		readscript(nn);
	}

	/// <summary>
	/// When a clone is given, it is passed as the SendMessage argument. An empty func and "gettro4"
	/// do nothing after the delay.
	/// </summary>
	IEnumerator waittime0(float time,string func,GameObject clone=null){
		mylog("wait"+time);

		var nn = 0;
		if(func=="readscript"){
			nn = scriptnum;
		}

		yield return new WaitForSeconds(time);
		if(clone){
			this.SendMessage(func,clone);
		}else{
			if(func!=string.Empty&&func!="gettro4"){
				if(func=="readscript"){
					readscript(nn);
				}else{
					this.SendMessage(func);
				}
			}
		}
	}

	/// <summary>
	/// With ws "1", readscript is scheduled after the clip's length and the method returns false;
	/// otherwise it returns true at once.
	/// </summary>
	public bool playse1(string name,string ws="0",bool loop=false){
		mylog("playse");
		var se1 = GameObject.Find("se1").GetComponent<AudioSource>();

		se1.clip = (AudioClip)myload(@"se/"+name, typeof(AudioClip));
		se1.Play();
		if(loop){
			se1.loop=true;
		}else{
			se1.loop=false;
		}
		if(ws=="1"){
			StartCoroutine(waittime(se1.clip.length));
			return false;
		}
		return true;
	}

	void stopse1(){
		var se1 = GameObject.Find("se1").GetComponent<AudioSource>();
		se1.loop=false;
		se1.Stop();
	}

	public void playbgm(string name){
		mylog("playbgm");
		// Asking for the track already playing does not restart it. stopbgm clears _bgm so the
		// same name can start again.
		if(_bgm==name){
			return;
		}
		_bgm= name;
		var bgm = GameObject.Find("bgm").GetComponent<AudioSource>();
		bgm.clip = (AudioClip)myload(@"bgm/"+name, typeof(AudioClip));
		bgm.Play();
	}


	void stopbgm(){
		mylog("stopbgm");
		_bgm= string.Empty;

		var bgm = GameObject.Find("bgm").GetComponent<AudioSource>();
		bgm.Stop();
	}


	void changemoney(){
		// Without a ui_top object, only the sound plays.
		if(GameObject.Find("ui_top")){
			StartCoroutine(changemoney1());
		}else{
			playse1("money","0",false);
		}

	}
	/// <summary>
	/// Steps the displayed value 100 per frame toward sf["money"], clamping at the target. For
	/// example, 250 to 480 shows 350, 450 and then 480. It stops early if the Text is destroyed.
	/// </summary>
	IEnumerator changemoney1(){
		mylog("changemoney");
		Text t1 = GameObject.Find("ui_top").transform.Find("bg/Image/Text").gameObject.GetComponent<Text>();
		int omoney=strtonum(t1.text);
		int tmoney=strtonum(sf["money"]);
		mylog(omoney+"_"+tmoney);
		if(omoney!=tmoney){
			playse1("money","0",false);
		}
		if(omoney<tmoney){			
			while(omoney<tmoney){
				omoney+=100;
				if(omoney>tmoney){
					omoney = tmoney;
				}
				if(t1){
					settext(t1,numtostr(omoney));
				}else{
					yield break;
				}
				yield return null;
			}
		}else{
			while(omoney>tmoney){
				omoney-=100;
				if(omoney<tmoney){
					omoney = tmoney;
				}
				if(t1){
					settext(t1,numtostr(omoney));
				}else{
					yield break;
				}
				yield return null;
			}
		}
	}
	/// <summary>
	/// Works like changemoney1 but steps by 1 per frame toward sf["fish"], so large gaps take one
	/// frame per unit.
	/// </summary>
	IEnumerator changefish(){
		mylog("changefish");

		if(GameObject.Find("ui_top")){
			Text t1 = GameObject.Find("ui_top").transform.Find("bg/Image1/Text").gameObject.GetComponent<Text>();
			int omoney=strtonum(t1.text);
			int tmoney=strtonum(sf["fish"]);
			if(omoney!=tmoney){
				playse1("money","0",false);
			}
			if(omoney<tmoney){			
				while(omoney<tmoney&&t1){
					omoney++;
					if(omoney>tmoney){
						omoney = tmoney;
					}
					settext(t1,numtostr(omoney));
					yield return null;
				}
			}else{
				while(omoney>tmoney&&t1){
					omoney--;
					if(omoney<tmoney){
						omoney = tmoney;
					}
					settext(t1,numtostr(omoney));
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// sf["time"] is 1-based: "1" selects the first comma-separated entry of af["times"].
	/// </summary>
	string retime(){
		string times = af["times"];
		string[] texts = Regex.Split(times, ",", RegexOptions.IgnoreCase);
		return texts[strtonum(sf["time"])-1];
	}
	string reday(){
		string temp = string.Empty;
		// CHS/ and CHZ/ spell the day with rechanum followed by 日. Any language other than these
		// and EN/ returns an empty string.
		if(mylanguage=="CHS/"||mylanguage=="CHZ/"){
			temp = rechanum(strtonum(sf["day"]))+"日";
		}else if(mylanguage=="EN/"){
			int dayint = strtonum(sf["day"]);
			// 1, 21 and 31 end in "st", 2 and 22 in "nd", 3 and 23 in "rd"; the rest in "th".
			if(dayint%10==1&&dayint!=11){
				temp = numtostr(dayint)+"st";
			}else if(dayint%10==2&&dayint!=12){
				temp = numtostr(dayint)+"nd";
			}else if(dayint%10==3&&dayint!=13){
				temp = numtostr(dayint)+"rd";
			}else{
				temp = numtostr(dayint)+"th";
			}
		}
		return temp;
	}
	string remon(){
		string temp = string.Empty;
		if(mylanguage=="CHZ/"||mylanguage=="CHS/"){
			temp = rechanum(strtonum(sf["mon"]))+"月";
		}else if(mylanguage=="EN/"){
			// sf["mon"] from 1 to 12 selects the abbreviation; other values fall outside the
			// array.
			string times = "JAN.,FEB.,MAR.,APR.,MAY.,JUN.,JUL.,AUG.,SEP.,OCT.,NOV.,DEC";
			string[] texts = Regex.Split(times, ",", RegexOptions.IgnoreCase);
			temp = texts[strtonum(sf["mon"])-1];
		}
		return temp;
	}

	/// <summary>
	/// Walks the decimal digits from the ones place leftward. The position picks the unit: nums1[0]
	/// for tens through nums1[3] for ten-thousands. Digits above five places are ignored, and 0
	/// gives an empty string.
	/// </summary>
	string rechanum(int num){
		string temp = string.Empty;
		string[] nums = Regex.Split(af["nums"], ",", RegexOptions.IgnoreCase);
		string[] nums1 = Regex.Split(af["nums1"], ",", RegexOptions.IgnoreCase);

		string mynumsr = numtostr(num);
		int insum = mynumsr.Length;
		for(var i=insum-1;i>=0;i--){
			int tempnum = strtonum(mynumsr.Substring(i,1));
			if(i==insum-1){
				if(tempnum!=0){
					temp = nums[tempnum];
				}
			}else if(i==insum-2){
				// A two-digit number starting with 1 drops the leading nums[1], so 15 becomes
				// nums1[0]+nums[5].
				if(tempnum==1&&insum==2){
					temp = nums1[0]+temp;
				}else if(tempnum!=0){
					temp = nums[tempnum]+nums1[0]+temp;
				}else{
					// A zero adds nums[0] only when the next lower digit is non-zero. So 105
					// becomes nums[1]+nums1[1]+nums[0]+nums[5], while 100 is just
					// nums[1]+nums1[1].
					int tempnum1 = strtonum(mynumsr.Substring(i+1,1));
					if(tempnum1!=0){
						temp = nums[tempnum]+temp;
					}
				}
			}else if(i==insum-3){
				if(tempnum!=0){
					temp = nums[tempnum]+nums1[1]+temp;
				}else{
					int tempnum1 = strtonum(mynumsr.Substring(i+1,1));
					if(tempnum1!=0){
						temp = nums[tempnum]+temp;
					}
				}
			}else if(i==insum-4){
				if(tempnum!=0){
					temp = nums[tempnum]+nums1[2]+temp;
				}else{
					int tempnum1 = strtonum(mynumsr.Substring(i+1,1));
					if(tempnum1!=0){
						temp = nums[tempnum]+temp;
					}
				}
			}else if(i==insum-5){
				if(tempnum!=0){
					temp = nums[tempnum]+nums1[3]+temp;
				}else{
					int tempnum1 = strtonum(mynumsr.Substring(i+1,1));
					if(tempnum1!=0){
						temp = nums[tempnum]+temp;
					}
				}
			}
		}
		return temp;
	}

	/// <summary>
	/// Replaces any existing waiticon. Zero offsets stretch it over myalert, and the fixed name
	/// lets diswaiticon find it.
	/// </summary>
	public void showwaiticon(){
		mylog("showwaiticon");
		if(GameObject.Find("waiticon")){
			Destroy(GameObject.Find("waiticon"));
		}

		GameObject tempobj = (GameObject)Instantiate(myload(@"ui/waiticon", typeof(GameObject)));
		tempobj.transform.SetParent(myalert.transform);
		Resources.UnloadUnusedAssets();
		tempobj.transform.localPosition = new Vector3(0,0,0);
		tempobj.transform.localScale = new Vector3(1,1,1);
		RectTransform tempobj1 = tempobj.GetComponent<RectTransform>();
		tempobj1.anchoredPosition = new Vector2(0,0);
		tempobj1.offsetMax = new Vector2(0,0);
		tempobj1.offsetMin = new Vector2(0,0);
		tempobj.name = "waiticon";
	}

	public void diswaiticon(){
		mylog("diswaiticon");
		Destroy(GameObject.Find("waiticon"));
	}

	public void showalert(string text,string func="",bool is1=false,bool cantpass=false){

		mylog("showalert_"+text);
		// Empty text shows nothing and runs func immediately; readscript resumes at the current
		// scriptnum.
		if(text==string.Empty){
			if(func!=string.Empty){
				if(func=="readscript"){
					readscript(scriptnum);
				}else{
					this.SendMessage(func);
				}
			}
			return;
		}
		if(GameObject.Find("ui_alert")){
			Destroy(GameObject.Find("ui_alert"));
		}


		var file="ui/ui_alert";
		// is1 selects the ui_alert1 prefab in place of ui_alert.
		if(is1){
			file="ui/ui_alert1";
		}

		GameObject tempobj = (GameObject)Instantiate(myload(@file, typeof(GameObject)));
		tempobj.transform.SetParent(myalert.transform);
		Resources.UnloadUnusedAssets();
		tempobj.transform.localScale = new Vector3(1,1,1);
		tempobj.transform.localPosition = new Vector3(0,0,0);
		RectTransform tempobj1 = tempobj.GetComponent<RectTransform>();
		tempobj1.offsetMax = new Vector2(0,0);
		tempobj1.offsetMin = new Vector2(0,0);
		tempobj.name = "ui_alert";
		settext(tempobj.transform.Find("button").Find("Image").Find("Text").gameObject.GetComponent<Text>(),text);

		Button thebtn = tempobj.transform.Find("button").gameObject.GetComponent<Button>();
		thebtn.onClick.AddListener(() =>
		{
			// With cantpass set, clicking does nothing and the alert stays up.
			if(!cantpass){
			disalert(func);
			}
		});
		
		// The image starts at zero width and grows to full width over half a second.
		tempobj.transform.Find("button/Image").gameObject.GetComponent<RectTransform>().localScale = new Vector3(0,1,1);
		iTween.ScaleTo(tempobj.transform.Find("button/Image").gameObject,iTween.Hash("x",1,"time",0.5));
	}
	void disalert(string func=""){
		mylog("disalert");
		StartCoroutine(FadeOut(GameObject.Find("ui_alert"),0.3f,func));
	}

	public void showalert0(){
		showalert(af["failbuy"]);
	}

	/// <summary>
	/// tar1 belongs to the yes button (Button1) and tar0 to the no button (Button0). Unlike alerts,
	/// the dialog is parented under myui.
	/// </summary>
	void showchoose(string text,string tar1,string tar0,bool onfunc=false){

		mylog("showchoose_"+text);
		if(GameObject.Find("ui_yesorno")){
			Destroy(GameObject.Find("ui_yesorno"));
		}
		GameObject tempobj = (GameObject)Instantiate(myload(@"ui/ui_yesorno", typeof(GameObject)));
		tempobj.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform tempobj1 = tempobj.GetComponent<RectTransform>();
		tempobj1.localScale = new Vector3(1,1,1);
		tempobj1.localPosition = new Vector3(0,0,0);
		tempobj.name = "ui_yesorno";
		settext(tempobj.transform.Find("bg").Find("Text").gameObject.GetComponent<Text>(),text);

		settext(tempobj.transform.Find("bg").Find("Button1").Find("Text").gameObject.GetComponent<Text>(),af["yesorno_yes"]);
		settext(tempobj.transform.Find("bg").Find("Button0").Find("Text").gameObject.GetComponent<Text>(),af["yesorno_no"]);

		Button thebtn = tempobj.transform.Find("bg").Find("Button1").gameObject.GetComponent<Button>();
		thebtn.onClick.AddListener(() =>
		{
			playse1("page","0",false);
			dischoose(tar1,onfunc);
		});
		thebtn = tempobj.transform.Find("bg").Find("Button0").gameObject.GetComponent<Button>();
		thebtn.onClick.AddListener(() =>
		{
			playse1("page","0",false);
			dischoose(tar0,onfunc);
		});
		StartCoroutine(FadeIn(tempobj,0.3f));


	}

	void dischoose(string tar,bool onfunc=false){
		mylog("dischoose");
		// onfunc false treats tar as a script label for jumpscript. True treats it as a method
		// name sent by SendMessage, and an empty name is skipped.
		if(!onfunc){
			jumpscript(tar);
		}else{
			if(tar!=string.Empty){
				this.SendMessage(tar);
			}
		}
		StartCoroutine(FadeOut(GameObject.Find("ui_yesorno"),0.3f));
	}

	/// <summary>
	/// Builds 1 to _chanum and removes each number whose sf["chaN_equit"] is "2". Decrementing i
	/// keeps the shifted element from being skipped. For example, with 3 and cha2 marked, the
	/// result is [1,3].
	/// </summary>
	List<int> rechaarr(){
		List<int> temparr = new List<int>();
		for(var i=1;i<=_chanum;i++){
			temparr.Add(i);
		}
		for(var i=0;i<temparr.Count;i++){
			if(sf["cha"+temparr[i]+"_equit"]=="2"){
				temparr.RemoveAt(i);
				i--;
			}
		}
		return temparr;
	}

	/// <summary>
	/// textarr[i] and tararr[i] go to the prefab's Button i, so the prefab needs Button0 up to one
	/// less than the list length.
	/// </summary>
	void showselect(List<string> textarr,List<string> tararr){
		GameObject tempobj = (GameObject)Instantiate(myload(@"ui/ui_select", typeof(GameObject)));
		tempobj.transform.SetParent(myui.transform);
		Resources.UnloadUnusedAssets();
		RectTransform tempobj1 = tempobj.GetComponent<RectTransform>();
		tempobj1.localScale = new Vector3(1,1,1);
		tempobj1.localPosition = new Vector3(0,0,0);
		tempobj1.anchoredPosition = new Vector2(0,0);
		tempobj.name = "ui_select";
		for(var i=0;i<textarr.Count;i++){
			GameObject tempobj2 = tempobj.transform.Find("Button"+i).gameObject;
			settext(tempobj2.transform.Find("Text").gameObject.GetComponent<Text>(),textarr[i]);
			Button thebtn = tempobj2.GetComponent<Button>();
			thebtn.onClick.RemoveAllListeners();
			// The per-iteration copy gives each listener its own target; capturing i would see its
			// final value.
			string temp = tararr[i];
			thebtn.onClick.AddListener(() =>
			{
				disselect();
				jumpscript(temp);
			});		
		}
		StartCoroutine(FadeIn(tempobj,0.3f));

	}

	void disselect(){
		StartCoroutine(FadeOut(GameObject.Find("ui_select"),0.3f));
	}





}
