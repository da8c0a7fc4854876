/*
 * Runs the shop's payment and selling flows. It posts forms to server scripts that create, verify
 * and check external payment orders and that sell held items and coins, then rebuilds the shop
 * lists on screen. The coroutines that post directly wait on the shared ongetpost flag, claim it,
 * and clear it once the reply arrives. Steps pass their state through tf: tf["androidbuy2"]
 * carries the order id from creation to verification, and tf["tempitem"] and tf["tempitem1"] carry
 * the chosen entry and the sale payload to callbacks that getpost is given by name. A reply whose
 * "fish" value differs from sf is copied into sf and followed by changefish.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using UnityEngine.Networking;


public partial class gamestart : MonoBehaviour  {

	
		/// <summary>
		/// Checks the order stored in tf["androidbuy2"] by posting it to checkorder.php. This is a
		/// fixed absolute address rather than one built from rooturl. It handles the reply the same
		/// way androidbuy1check1 does.
		/// </summary>
		IEnumerator androidbuy2check1()
		{
			// When checknet returns false the coroutine ends without posting or showing anything.
			if(checknet())
			{
				// Waits one frame at a time until another request clears the flag. No yield
				// separates the loop's exit from the claim below, so two waiting coroutines cannot
				// both take it in the same frame.
				while(ongetpost) {
					yield return null;
				}
				ongetpost=true;	
				
			WWWForm sum = new WWWForm();
			sum.AddField("uuid",_uuid);
			sum.AddField("username",_username);
			sum.AddField("pw",_pw);
			sum.AddField("version",Application.version);		
			sum.AddField("la",mylanguage);	
			
			// Any platform other than Android or iPhone, the editor included, is reported as "pc".
			string plan="pc";
			if(Application.platform==RuntimePlatform.Android)
			{
				plan="android";
			}
			else if (Application.platform==RuntimePlatform.IPhonePlayer)
			{
				plan="ios";
			}
			
			sum.AddField("plan",plan);				
			sum.AddField("postid",-1);				
 
			// The value was stored by getandroidbuy1 and is the empty string if order creation
			// failed.
			sum.AddField("data",tf["androidbuy2"]);	
			
			string url="https://payments.example/alint2/checkorder.php";
			
							WWW ww2 = new WWW(url, sum);
							yield return ww2;	               

				// The flag is released before the reply is parsed, so an exception while
				// deserializing cannot leave later requests waiting forever.
				ongetpost=false;	
				mylog(ww2.text);
				string temp=ww2.text;
				ww2.Dispose();	

				// Removes the wait icon and any open alert before the result alert is shown.
				diswaiticon();
				bool b1=false;
				bool b2=false;
				disalert("");	
				// Empty replies, and any reply containing "html" such as a server error page, skip
				// parsing and end on the ui_androidbuy2check2 alert.
				if(temp!=""&&temp.IndexOf("html")==-1)
				{	
					
					Dictionary<string,string> rootInfo = JsonConvert.DeserializeObject<Dictionary<string,string>>(temp);	
					
					// A changed "fish" value is taken as the sign that the purchase applied. Every
					// key of the reply then overwrites sf before clearupdata and changefish
					// refresh the game. A missing or unchanged "fish" copies nothing.
					if(rootInfo.ContainsKey("fish")&&rootInfo["fish"]!=sf["fish"])
					{
						b1=true;
						foreach (KeyValuePair<string, string> kvp in rootInfo)
						{
							sf[kvp.Key]=kvp.Value;
						}	
						sf.clearupdata();
						StartCoroutine(changefish());
						showalert(af["ui_androidbuy2check3"],"",false,false);
					}		
					// Trace: a reply of {"geta":"2"} leaves b1 false and sets b2, so the
					// ui_androidbuy2check3 text is shown. A reply of {} shows
					// ui_androidbuy2check2.
					if(rootInfo.ContainsKey("geta")&&rootInfo["geta"]=="2")
					{
						b2=true;
					}					
					
				}
				// Skipped when sf was updated, because that branch has already shown the
				// ui_androidbuy2check3 alert.
				if(!b1)
				{
					if(b2)
					{
						showalert(af["ui_androidbuy2check3"],"",false,false);
					}
					else
					{
						showalert(af["ui_androidbuy2check2"],"",false,false);
					}
				}
			}		
		}


		/// <summary>
		/// Creates a payment order for the goods in num, which is posted as gooddata. The whole
		/// reply text is treated as the payment id. It is kept in tf["androidbuy2"] and appended
		/// without encoding to the auth URL, which opens in the system browser.
		/// </summary>
		IEnumerator getandroidbuy1(string num)
		{
			if(checknet())
			{
				while(ongetpost) {
					yield return null;
				}
				ongetpost=true;	
				
			WWWForm sum = new WWWForm();
			sum.AddField("uuid",_uuid);
			sum.AddField("username",_username);
			sum.AddField("pw",_pw);
			sum.AddField("version",Application.version);		
			sum.AddField("la",mylanguage);	
			
			string plan="pc";
			if(Application.platform==RuntimePlatform.Android)
			{
				plan="android";
			}
			else if (Application.platform==RuntimePlatform.IPhonePlayer)
			{
				plan="ios";
			}
			
			sum.AddField("plan",plan);				
			sum.AddField("postid",-1);				

			sum.AddField("gooddata",num);	

			

			string url=rooturl+"paypal/createorder.php";
							WWW ww2 = new WWW(url, sum);
							yield return ww2;	               
				
				
				ongetpost=false;	
				mylog(ww2.text);
				string orderInfo=ww2.text;
				ww2.Dispose();		
				
				// Cleared before the reply is checked, so a failed creation cannot leave an older
				// order id for the next verification.
				tf["androidbuy2"]="";
				
				if(orderInfo!="")
				{
					tf["androidbuy2"]=orderInfo;
					string url0=rooturl+"paypal/auth.php?paymentID="+orderInfo;
					
					Application.OpenURL(url0);
					
					// Waits three seconds after opening the browser before replacing the wait icon
					// with the confirm dialog.
					yield return new WaitForSeconds(3);		
					
					
					diswaiticon();
					
					
					// "androidbuy1check" names the method below as the dialog's callback, so
					// renaming that method breaks the link.
					showchoose(af["ui_androidbuy2check"],"androidbuy1check","",true);
				}
				else
				{
					diswaiticon();
					showalert(af["alert_androidbuy2w1"],"",false,false);
				}

			}		
		}

		/// <summary>
		/// Shows a waiting alert and starts verification. androidbuy1check1 clears that alert with
		/// disalert("") once the reply arrives.
		/// </summary>
		void androidbuy1check()
		{
			showalert(af["ui_androidbuy2check1"],"",false,false);
			StartCoroutine(androidbuy1check1());
		}

	
		/// <summary>
		/// Verifies the stored payment id through rooturl's verifyorder.php. Its reply handling is
		/// the same as androidbuy2check1, but the reply is not logged.
		/// </summary>
		IEnumerator androidbuy1check1()
		{
			if(checknet())
			{
				while(ongetpost) {
					yield return null;
				}
				ongetpost=true;	
				
			WWWForm sum = new WWWForm();
			sum.AddField("uuid",_uuid);
			sum.AddField("username",_username);
			sum.AddField("pw",_pw);
			sum.AddField("version",Application.version);		
			sum.AddField("la",mylanguage);	
			
			string plan="pc";
			if(Application.platform==RuntimePlatform.Android)
			{
				plan="android";
			}
			else if (Application.platform==RuntimePlatform.IPhonePlayer)
			{
				plan="ios";
			}
			
			sum.AddField("plan",plan);				
			sum.AddField("postid",-1);				
 
			sum.AddField("paymentID",tf["androidbuy2"]);	

			

			string url=rooturl+"paypal/verifyorder.php";
							WWW ww2 = new WWW(url, sum);
							yield return ww2;	               

				ongetpost=false;		
				string temp=ww2.text;
				ww2.Dispose();	

				diswaiticon();
				bool b1=false;
				bool b2=false;
				disalert("");	
				if(temp!=""&&temp.IndexOf("html")==-1)
				{	
					
					Dictionary<string,string> rootInfo = JsonConvert.DeserializeObject<Dictionary<string,string>>(temp);	
					
					if(rootInfo.ContainsKey("fish")&&rootInfo["fish"]!=sf["fish"])
					{
						b1=true;
						foreach (KeyValuePair<string, string> kvp in rootInfo)
						{
							sf[kvp.Key]=kvp.Value;
						}	
						sf.clearupdata();
						StartCoroutine(changefish());
						showalert(af["ui_androidbuy2check3"],"",false,false);
					}		

					if(rootInfo.ContainsKey("geta")&&rootInfo["geta"]=="2")
					{
						b2=true;
					}					

					
				}
				if(!b1)
				{
					if(b2)
					{
						showalert(af["ui_androidbuy2check3"],"",false,false);
					}
					else
					{
						showalert(af["ui_androidbuy2check2"],"",false,false);
					}
				}
			}		
		}

	/// <summary>
	/// Public entry that receives a store receipt. The text is kept in tf["temp1"] because tocheck1
	/// takes no argument and can therefore be called again by name.
	/// </summary>
	public void tocheck(string text)
	{
		mylog("tocheck");
		mylog(text);
		tf["temp1"]=text;		
		tocheck1();
	}
	
	private void tocheck1()
	{
		// getpost receives tocheck2, tocheck1 and buyposterror by name, plus the receipt as its
		// data. Platforms other than Android and iPhone post nothing.
		if(Application.platform==RuntimePlatform.Android)
		{
			StartCoroutine(getpost("mycheck_google.php",true,"tocheck2","tocheck1","buyposterror","",tf["temp1"],false));
		}	
		else if (Application.platform==RuntimePlatform.IPhonePlayer)
		{
			StartCoroutine(getpost("mycheck_ios.php",true,"tocheck2","tocheck1","buyposterror","",tf["temp1"],false));
		}
		
	}
	
	private void tocheck2()
	{
		// Hides the busy marker under the content child named by tf["tempitem"].
		GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/"+tf["tempitem"]+"/Image").gameObject.SetActive(false);


		// Only an sf["temp"] of "113" or "115" leads to changefish. Every other value shows the
		// buyposterror alert.
		if(sf["temp"]=="113"||sf["temp"]=="115")
		{
			StartCoroutine(changefish());
		}
		else
		{
			buyposterror();
		}
		
	}
	
	private void buyposterror()
	{
		showalert(af["buyposterror"],"",false,false);
	}
	
	/// <summary>
	/// Puts the held-items tab label on bt1 and turns bt2 and bt3 into switches to the other two
	/// tabs. Removing listeners first keeps repeated visits from stacking click handlers.
	/// </summary>
	private void showshop2()
	{
		GameObject clone = GameObject.Find("ui_shopsys");
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_shopbt2"]);
		settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(),af["ui_shopbt1"]);
		settext(clone.transform.Find("bt3/Text").gameObject.GetComponent<Text>(),af["ui_shopbt3"]);
		
		clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(-202,-424);
		clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(-147,-244);
		clone.transform.Find("bt3").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(-147,-604);
		
		Button button = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			showshop1();
		});	

		button = clone.transform.Find("bt3").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			showshop3();
		});	
		
		clone = GameObject.Find("ui_shop");
		settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(),af["ui_back"]);
		
		button = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			disshop();
		});	
		
		clone.transform.Find("bt2").gameObject.SetActive(true);
		
		StartCoroutine(showshop2_1());
	}
	
	/// <summary>
	/// Rebuilds the content list as a grid of held items.
	/// </summary>
	private IEnumerator showshop2_1()
	{
		GameObject clone = GameObject.Find("ui_shop");
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_itembt1"]);
		settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(),af["ui_itembt3"]);
		clone.transform.Find("bt3").gameObject.SetActive(false);
		clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(441,-165);
		clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(726,-153);
		
		Button button = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			StartCoroutine(showshop2_2());
		});		
		
		GameObject content = clone.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
		// Destroy takes effect at the end of the frame, so childCount stays fixed and this loop
		// reaches every child.
		for (int i=0;i<content.transform.childCount;i++)
		{		
			Destroy(content.transform.GetChild(i).gameObject);	
		}	
		
		// An object can hold only one layout group, and the removal completes only at frame end.
		// The yield lets it finish before GridLayoutGroup is added.
		if(content.GetComponent<VerticalLayoutGroup>())
		{
			Destroy(content.GetComponent<VerticalLayoutGroup>());
			yield return null;
		}
		
		if(!content.GetComponent<GridLayoutGroup>())
		{
			GridLayoutGroup gridLayoutGroup = content.AddComponent<GridLayoutGroup>();		
			gridLayoutGroup.cellSize=new Vector2(308,528);
			gridLayoutGroup.spacing=new Vector2(45,25);
		}
		

		
		// Scans item1_1, item1_2 and so on, and stops at the first empty entry. Entries equal to
		// "-1" are skipped. Example: "a", "-1", "b", "" gives l1 = [1, 3].
		List<int> l1=new List<int>();	
		int i5=1;
		while(sf["item1_"+i5]!="")
		{		
			if(sf["item1_"+i5]!="-1")
			{
				l1.Add(i5);
			}
			i5=i5+1;
		}
		
		// Walks l1 backwards, so the highest index is placed first in the grid.
		for(int i3=l1.Count-1;i3>=0;i3--)
		{
			i5=l1[i3];

			GameObject clone2 = (GameObject)Instantiate(myload("ui/ui_shop_bt1",typeof(GameObject)));			
			clone2.transform.SetParent(content.transform);
			// The "ui_itembt" prefix is nine characters long, so Substring(9) in the click handler
			// recovers the index, e.g. "ui_itembt12" gives "12".
			clone2.name="ui_itembt"+i5;
			clone2.GetComponent<Button>().enabled=true;
			RectTransform clonert2 = clone2.GetComponent<RectTransform>();
			clonert2.localScale = new Vector3(1f,1f,1f);	

			settext(clone2.transform.Find("Text0").gameObject.GetComponent<Text>(),af["keep"+sf["item1_"+i5+"c"]]);	
			settext(clone2.transform.Find("Text1").gameObject.GetComponent<Text>(),af["ui_item_bt1_t1"]);	
			settext(clone2.transform.Find("Text2").gameObject.GetComponent<Text>(),af["keep"+sf["item1_"+i5+"c"]+"c"]);	
			settext(clone2.transform.Find("Button/Text").gameObject.GetComponent<Text>(),sf["item1_"+i5+"name"]);

			clone2.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/keep"+sf["item1_"+i5+"c"],typeof(Sprite));
			
			// The Image child is the busy marker. It starts hidden and is turned on while a sale
			// is pending.
			clone2.transform.Find("Image").gameObject.SetActive(false);
			
			button = clone2.gameObject.GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(()=>{
				playse1("page",  "0",  false);
				salekeep(clone2.name.Substring(9));
			});		

			button = clone2.transform.Find("Button").gameObject.GetComponent<Button>();	
			button.onClick.RemoveAllListeners();
			// The value is copied into a local declared in the loop because i5 is declared outside
			// it. A lambda reading i5 would see only its last value.
			string temp1=sf["item1_"+i5];
			button.onClick.AddListener(()=>{
				showrecha(temp1);
			});		
		}
			
	}

	/// <summary>
	/// Builds the confirmation text from localized pieces around the item's name and kind, and
	/// keeps the index for the callbacks.
	/// </summary>
	private void salekeep(string num)
	{
		tf["tempitem"]=num;
		string temp=af["ui_salekeep0"]+sf["item1_"+num+"name"]+af["ui_salekeep1"]+af["keep"+sf["item1_"+num+"c"]]+af["ui_salekeep2"];
		showchoose(temp,"salekeep01","",true);
	}
	private void salekeep01()
	{
		// Shows the entry's busy marker before the sale request goes out.
		GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+tf["tempitem"]+"/Image").gameObject.SetActive(true);

		salekeep1();
	}
	private void salekeep1()
	{		
		// Reads the index from tf["tempitem"], which lets getpost call this method again by name.
		StartCoroutine(getpost("salekeep.php",true,"salekeepc","salekeep1","error_to_start","",  tf["tempitem"],false));		
	}
	
	private void salekeepc()
	{			
		// Refreshes the money display, then fades out the sold entry.
		changemoney();

		StartCoroutine(FadeOut(GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+tf["tempitem"]).gameObject,0.3f,"",0,0,true,null));
	}
	
	
	/// <summary>
	/// Rebuilds the content list as a vertical list of coins. Swapping the grid for a vertical
	/// layout needs the same one-frame wait as showshop2_1.
	/// </summary>
	private IEnumerator showshop2_2()
	{
		GameObject clone = GameObject.Find("ui_shop");
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_itembt3"]);
		settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(),af["ui_itembt1"]);
		clone.transform.Find("bt3").gameObject.SetActive(false);
		clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(726,-165);
		clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(441,-153);
		
		Button button = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			StartCoroutine(showshop2_1());
		});					

		
		GameObject content = clone.transform.Find("Image").Find("scrollrect").Find("content").gameObject;
		for (int i=0;i<content.transform.childCount;i++)
		{		
			Destroy(content.transform.GetChild(i).gameObject);	
		}	
		
		if(content.GetComponent<GridLayoutGroup>())
		{
			Destroy(content.GetComponent<GridLayoutGroup>());
			yield return null;
		}
		
		if(!content.GetComponent<VerticalLayoutGroup>())
		{
			VerticalLayoutGroup verticalLayoutGroup = content.AddComponent<VerticalLayoutGroup>();		
			verticalLayoutGroup.childAlignment=TextAnchor.UpperCenter;
			verticalLayoutGroup.childControlWidth=true;
			verticalLayoutGroup.childControlHeight=false;
			verticalLayoutGroup.spacing=10;
		}
		
		// af["coincount"] sets how many coin slots are checked. Example: with a count of "3",
		// where coin1 = "5", coin2 = "0" and coin3 = "", only ui_itembt1 is built.
		int all=strtonum(af["coincount"]);
		for(int i2=1;i2<=all;i2++)
		{
			if(sf["coin"+i2]!=""&&strtonum(sf["coin"+i2])>0)
			{
				GameObject clone2 = (GameObject)Instantiate(myload("ui/ui_shop_bt",typeof(GameObject)));			
				clone2.transform.SetParent(content.transform);
				clone2.name="ui_itembt"+i2;
				clone2.GetComponent<Button>().enabled=true;
				RectTransform clonert2 = clone2.GetComponent<RectTransform>();
				clonert2.localScale = new Vector3(1f,1f,1f);	

				settext(clone2.transform.Find("Text0").gameObject.GetComponent<Text>(),af["coin"+i2]);	
				settext(clone2.transform.Find("Text1").gameObject.GetComponent<Text>(),af["coin"+i2+"t"]);	
				settext(clone2.transform.Find("Text2").gameObject.GetComponent<Text>(),af["coin"+i2+"c"]);	
				settext(clone2.transform.Find("Text3").gameObject.GetComponent<Text>(),  "X"+sf["coin"+i2]);	
				
				clone2.transform.Find("Image0").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/icon1",typeof(Sprite));
				clone2.transform.Find("Image1").gameObject.GetComponent<Image>().sprite=(Sprite)myload("ui/coin1",typeof(Sprite));
				
				button = clone2.gameObject.GetComponent<Button>();
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(()=>{
					playse1("page",  "0",  false);
					salecoin(clone2.name.Substring(9));
				});		
			}		
		}

	}
	/// <summary>
	/// Opens a quantity dialog for coin slot num.
	/// </summary>
	private void salecoin(string num)
	{
		tf["tempitem"]=num;
		
		
		// The busy marker stays on from the moment a coin is chosen until a sale completes or the
		// dialog is closed.
		GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+num+"/Image").gameObject.SetActive(true);
		
		GameObject clone1 = (GameObject)Instantiate(myload("ui/ui_shoptip",typeof(GameObject)));
		clone1.transform.SetParent(myui.transform);
		// Resources.UnloadUnusedAssets runs while the dialog is being set up.
		Resources.UnloadUnusedAssets();
		RectTransform rect1 = clone1.GetComponent<RectTransform>();
		rect1.localScale = new Vector3(1f,1f,1f);
		// Zero offsets make the dialog's rect match its anchors inside myui.
		rect1.offsetMin = new Vector2(0f,0f);
		rect1.offsetMax = new Vector2(0f,0f);	
		
		clone1.name="ui_shoptip";
		settext(clone1.transform.Find("Button0/Text").gameObject.GetComponent<Text>(),af["ui_shoptip1"]);	
		settext(clone1.transform.Find("Button1/Text").gameObject.GetComponent<Text>(),af["ui_shoptip2"]);	
		settext(clone1.transform.Find("Button2/Text").gameObject.GetComponent<Text>(),af["ui_shoptip3"]);
		
		Button button1 = clone1.transform.Find("Button0").gameObject.GetComponent<Button>();
		button1.onClick.RemoveAllListeners();
		button1.onClick.AddListener(()=>{
			playse1("page",  "0",  false);	
			// The payload puts num in unquoted, so it must be numeric. For example, num "4" with
			// this button gives {"b":4,"n":1}. The other two buttons send 10 and 1000.
			tf["tempitem1"]="{\"b\":"+num+",\"n\":"+1+"}";
			salecoin1();
			StartCoroutine(FadeOut(clone1,0.3f,"",0,0,true,null));
		});	
		
		button1 = clone1.transform.Find("Button1").gameObject.GetComponent<Button>();
		button1.onClick.RemoveAllListeners();
		button1.onClick.AddListener(()=>{
			playse1("page",  "0",  false);	
			tf["tempitem1"]="{\"b\":"+num+",\"n\":"+10+"}";
			salecoin1();
			StartCoroutine(FadeOut(clone1,0.3f,"",0,0,true,null));
		});		
		
		button1 = clone1.transform.Find("Button2").gameObject.GetComponent<Button>();
		button1.onClick.RemoveAllListeners();
		button1.onClick.AddListener(()=>{
			playse1("page",  "0",  false);	
			tf["tempitem1"]="{\"b\":"+num+",\"n\":"+1000+"}";
			salecoin1();
			StartCoroutine(FadeOut(clone1,0.3f,"",0,0,true,null));
		});		
			
		// A click on the dialog background closes it without selling anything, and clears the
		// busy marker.
		button1 = clone1.gameObject.GetComponent<Button>();
		button1.onClick.RemoveAllListeners();
		button1.onClick.AddListener(()=>{
			GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+num+"/Image").gameObject.SetActive(false);
			StartCoroutine(FadeOut(clone1,0.3f,"",0,0,true,null));
		});	

		StartCoroutine(FadeIn(clone1,0.3f,"",0,0,false));
	}
	private void salecoin1()
	{
		// Reads the payload from tf["tempitem1"] so getpost can call this method again by name.
		StartCoroutine(getpost("salecoins.php",true,"salecoinc","salecoin1","error_to_start","",tf["tempitem1"],false));
	}
	
	/// <summary>
	/// After changemoney, reads the slot's count as it now stands in sf. A count of zero or below
	/// fades the entry out. Otherwise the busy marker is hidden and the "X" count text is updated,
	/// e.g. "X7".
	/// </summary>
	private void salecoinc()
	{
		changemoney();
		int i=strtonum(sf["coin"+tf["tempitem"]]);
		if(i<=0)
		{
			StartCoroutine(FadeOut(GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+tf["tempitem"]).gameObject,0.3f,"",0,0,true,null));
		}
		else
		{
			GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+tf["tempitem"]+"/Image").gameObject.SetActive(false);
			settext(GameObject.Find("ui_shop").transform.Find("Image/scrollrect/content/ui_itembt"+tf["tempitem"]+"/Text3").gameObject.GetComponent<Text>(),"X"+i);
		}
	}
	
	/// <summary>
	/// Mirrors showshop2 for the third tab. It rotates the labels and positions so this tab sits on
	/// bt1, then fills the list through showshop3_1.
	/// </summary>
	private void showshop3()
	{
		GameObject clone = GameObject.Find("ui_shopsys");
		settext(clone.transform.Find("bt1/Text").gameObject.GetComponent<Text>(),af["ui_shopbt3"]);
		settext(clone.transform.Find("bt2/Text").gameObject.GetComponent<Text>(),af["ui_shopbt1"]);
		settext(clone.transform.Find("bt3/Text").gameObject.GetComponent<Text>(),af["ui_shopbt2"]);
		
		clone.transform.Find("bt1").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(-202,-604);
		clone.transform.Find("bt2").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(-147,-244);
		clone.transform.Find("bt3").gameObject.GetComponent<RectTransform>().anchoredPosition=new Vector2(-147,-424);
		
		Button button = clone.transform.Find("bt2").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			showshop1();
		});	

		button = clone.transform.Find("bt3").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			showshop2();
		});	
		
		clone = GameObject.Find("ui_shop");
		settext(clone.transform.Find("backbt/Text").gameObject.GetComponent<Text>(),af["ui_back"]);
		
		button = clone.transform.Find("backbt").gameObject.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(()=>{
			playse1("page",  "0",  false);
			disshop();
		});	
		
		StartCoroutine(showshop3_1());
	}
}
