/*
 * Runs the dialogue and startup presentation on one MonoBehaviour: sliding foreground sprites
 * between slots, the talk box with its name plate, portrait face and paged text, floating
 * messages, server requests at startup and the opening sequence. Most steps start a coroutine
 * (fade, wait or slide) and pass it the name of the next method, often "readscript", so the script
 * moves on only when each visual step ends. Shared state lives in fields such as chtext and
 * cuttext (current page and leftover text), fgstorage (slot key to foreground id), fgtalk (speaker
 * name to foreground id) and the lx, rx and fx positions. Objects such as "ui_talk", "ui_face" and
 * "screentouch" are looked up again by name in later steps, so renaming one breaks every step that
 * finds it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public partial class gamestart : MonoBehaviour {
  /// <summary>
  /// Slides the foreground at slot elm["pos"] horizontally to elm["tar"], which is l, r or c (lx,
  /// rx or 0) or a numeric x. Then it calls readscript or sends func by name; an empty func means
  /// nothing follows.
  /// </summary>
  IEnumerator movefg(Dictionary<string, string> elm, string func = "")
  {
    // Set when the target is numeric; then the foreground keeps its old slot key and name.
    bool b1 = false;
    int nn = 0;
    if (func == "readscript")
    {
      // scriptnum is captured before the slide, so readscript resumes from the value it had when
      // the move began.
      nn = scriptnum;
    }
    if (GameObject.Find("fg_" + elm["pos"]))
    {
      GameObject g1 = GameObject.Find("fg_" + elm["pos"]);
      float x = g1.transform.localPosition.x;
      float y = g1.transform.localPosition.y;
      float x1 = 0f;
      if (elm["tar"] == "l")
      {
        x1 = this.lx;
      }
      else if (elm["tar"] == "r")
      {
        x1 = this.rx;
      }
      else if (elm["tar"] == "c")
      {
        x1 = 0f;
      }
      else
      {
        b1 = true;
        x1 = strtonumf(elm["tar"]);
      }
      // The step per frame is deltaTime*w/0.8, so any distance takes about 0.8 s. Example: x -4 to
      // x1 4 gives w 8, moving 10 units per second.
      float w = x1 - x;

      if (x < x1)
      {
        while (x < x1)
        {
          x += Time.deltaTime * w / 0.8f;
          // Clamping stops the last frame from overshooting and ends the loop on the exact target.
          if (x >= x1)
          {
            x = x1;
          }
          g1.transform.localPosition = new Vector3(x, y, -1);
          yield return null;
        }
      }
      if (x > x1)
      {
        while (x > x1)
        {
          x += Time.deltaTime * w / 0.8f;
          if (x <= x1)
          {
            x = x1;
          }
          g1.transform.localPosition = new Vector3(x, y, -1);
          yield return null;
        }
      }
      // A move to a named slot re-keys fgstorage and renames the object to "fg_"+tar, so later
      // Find calls see it in its new slot. Any entry already at tar is overwritten.
      if (!b1)
      {
        fgstorage[elm["tar"]] = fgstorage[elm["pos"]];
        fgstorage.Remove(elm["pos"]);
        g1.name = "fg_" + elm["tar"];
      }
    }
    else
    {
      // With no foreground at that slot the coroutine still waits one frame and then runs the
      // follow-up, so the script does not stall.
      yield return null;
    }
    if (func != String.Empty)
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

  void showeitem(string num)
  {
    // Shows an item picture at double scale in front of the scene (z -15). It fades in 0.3 s,
    // stays 1 s through showeitem0, then fades out in showeitem1 and resumes the script: about 1.6
    // s in all.
    GameObject clone = Instantiate(myload("fg/faceimg", typeof(GameObject))) as GameObject;
    clone.transform.SetParent(transform);
    Resources.UnloadUnusedAssets();
    clone.transform.localPosition = new Vector3(0, 0, -15);
    clone.transform.localScale = new Vector3(2f, 2f, 2f);
    clone.transform.localRotation = Quaternion.identity;
    clone.GetComponent<SpriteRenderer>().sprite = myload("ui/e_item" + num, typeof(Sprite)) as Sprite;
    clone.name = "ui_eitem";
    StartCoroutine(this.spriteFadeIn(clone, 0.3f, "showeitem0"));
  }

  void showeitem0()
  {
    StartCoroutine(this.waittime0(1f, "showeitem1"));
  }

  void showeitem1()
  {
    StartCoroutine(this.spriteFadeOut(GameObject.Find("ui_eitem"), 0.3f, "readscript"));
  }
  

  void showtalk(string skip = "")
  {
    // Any old talk box is removed first, so the name lookups below find only the new one.
    if (GameObject.Find("ui_talk"))
    {
      Destroy(GameObject.Find("ui_talk"));
    }
    GameObject clone = Instantiate(myload("ui/ui_talk", typeof(GameObject)) as GameObject);
    clone.transform.SetParent(myui.transform);
    Resources.UnloadUnusedAssets();
    RectTransform cloneRT = clone.GetComponent<RectTransform>();
    cloneRT.anchoredPosition = new Vector3(0f, 0f, 0f);
    // Zero offsets stretch the box to fill myui.
    cloneRT.offsetMax = new Vector2(0f, 0f);
    cloneRT.offsetMin = new Vector2(0f, 0f);
    clone.transform.localPosition = new Vector3(0f, 0f, 0f);
    clone.transform.localScale = new Vector3(1f, 1f, 1f);
    clone.name = "ui_talk";
    if (skip == String.Empty)
    {
      clone.transform.Find("skip").gameObject.SetActive(false);
    }
    else
    {
      settext(clone.transform.Find("skip/Text").gameObject.GetComponent<Text>(), af["ui_skip"]);
      Button b1 = clone.transform.Find("skip").gameObject.GetComponent<Button>();
      b1.onClick.RemoveAllListeners();
      // The skip button destroys "screentouch" before jumping, so a pending page tap cannot call
      // endp after the jump to label skip.
      b1.onClick.AddListener(delegate ()
      {
        playse1("page", "0", false);
        Destroy(GameObject.Find("screentouch"));
        jumpscript(skip);
      });
      StartCoroutine(this.FadeIn(clone.transform.Find("skip").gameObject, 0.3f));
    }
    // The script resumes 0.3 s later, once the box has appeared.
    StartCoroutine(this.waittime0(0.3f, "readscript"));
  }

  void distalk()
  {
    // Clearing chtext keeps old text out of the next talk box.
    this.chtext = String.Empty;
    Animator an = GameObject.Find("ui_talk").transform.Find("image").GetComponent<Animator>();
    an.SetBool("show", false);
    // The box is destroyed in distalk0 after 0.3 s, while the face, name plate and skip button
    // fade out at the same time.
    StartCoroutine(this.waittime0(0.3f, "distalk0"));
    if (GameObject.Find("ui_face"))
    {
      StartCoroutine(this.disface());
    }
    if (GameObject.Find("ui_talk").transform.Find("name").gameObject.GetComponent<CanvasGroup>().alpha > 0f)
    {
      // false keeps disname from calling readscript; distalk0 does that once the box is gone.
      this.disname(false);
    }
    if (GameObject.Find("ui_talk").transform.Find("skip").gameObject.active)
    {
      StartCoroutine(this.FadeOut(GameObject.Find("ui_talk").transform.Find("skip").gameObject, 0.3f, String.Empty, 0f, 0f, true));
    }
  }

  void distalk0()
  {
    Destroy(GameObject.Find("ui_talk"));
    this.readscript(scriptnum);
  }

  void showname(Dictionary<string, string> elm)
  {
    // "cha" resolves through tf["tempnum"]. Example: tempnum "0" reads sf["cha0_name"].
    string name1 = elm["name"];
    if (name1 == "cha")
    {
      name1 = sf["cha" + tf["tempnum"] + "_name"];
    }
    if (!elm.ContainsKey("n"))
    {
      // The face index n defaults to "0" when the script gives none.
      elm["n"] = "0";
    }
    GameObject clone = GameObject.Find("ui_talk").transform.Find("name").gameObject;
    // The heroine's name hides the name plate and shows the portrait face instead, with expression
    // n. This test uses elm["name"] as given, not the resolved name1.
    if (elm["name"] == af["heroine"])
    {
      StartCoroutine(this.FadeOut(clone, 0.3f, "readscript", 0f, 0f, false));
      StartCoroutine(this.showface(elm["n"]));
    }
    else
    {
      StartCoroutine(this.disface());
      if (clone.GetComponent<CanvasGroup>().alpha == 0f)
      {
        settext(clone.transform.Find("Text0").gameObject.GetComponent<Text>(), name1);
        StartCoroutine(this.FadeIn(clone, 0.3f, "readscript"));
      }
      else
      {
        if (clone.transform.Find("Text0").gameObject.GetComponent<Text>().text != name1)
        {
          // A different name already shown fades the plate out and names showname as the follow-up
          // with the same elm. The return skips the highlight loop, which runs on that second call
          // instead.
          StartCoroutine(this.FadeOut(clone, 0.3f, "showname", 0f, 0f, false, elm));
          return;
        }
        else
        {
          this.readscript(scriptnum);
        }
      }
    }
    // Highlights the speaker: the foreground in any slot whose id matches fgtalk[name1] gets
    // expression n and fgFadeWhite, and every other occupied slot gets fgFadeBlack.
    foreach (string pos in new string[] { "r", "l", "c", "j", "jj" })
    {
      if (fgstorage.ContainsKey(pos))
      {
        if (fgtalk.ContainsKey(name1) && fgstorage[pos] == fgtalk[name1])
        {
          StartCoroutine(this.changeface(pos, elm["n"], false));
          StartCoroutine(this.fgFadeWhite(fgstorage[pos], 0.3f, String.Empty));
        }
        else
        {
          StartCoroutine(this.fgFadeBlack(fgstorage[pos], 0.3f, String.Empty));
        }
      }
    }
  }

  void showname0(Dictionary<string, string> elm)
  {
    // Same name-plate logic as showname, without the face or the foreground highlight.
    string name1 = elm["name"];
    if (name1 == "cha")
    {
      name1 = sf["cha" + tf["tempnum"] + "_name"];
    }
    GameObject clone = GameObject.Find("ui_talk").transform.Find("name").gameObject;
    // Testing alpha < 1 instead of == 0 means a plate that is partly faded gets its text reset and
    // fades in again.
    if (clone.GetComponent<CanvasGroup>().alpha < 1f)
    {
      settext(clone.transform.Find("Text0").gameObject.GetComponent<Text>(), name1);
      StartCoroutine(this.FadeIn(clone, 0.3f, "readscript"));
    }
    else
    {
      if (clone.transform.Find("Text0").gameObject.GetComponent<Text>().text != name1)
      {
        StartCoroutine(this.FadeOut(clone, 0.3f, "showname0", 0f, 0f, false, elm));
      }
      else
      {
        this.readscript(scriptnum);
      }
    }
  }

  void disname(bool read = true)
  {
    mylog("disname");
    // read false lets distalk hide the plate without advancing the script.
    GameObject clone = GameObject.Find("ui_talk").transform.Find("name").gameObject;
    if (clone.GetComponent<CanvasGroup>().alpha > 0f)
    {
      StartCoroutine(this.FadeOut(clone, 0.3f, String.Empty, 0f, 0f, false));
    }
    if (GameObject.Find("ui_face"))
    {
      StartCoroutine(this.disface());
    }
    if (read)
    {
      this.readscript(scriptnum);
    }
  }

  IEnumerator changeface0(string nums)
  {
    mylog("changeface0");
    // The pose comes from the JSON int list in af["p_face_c13"], indexed by face number, with 0
    // past its end. Example: list [0,1,1] gives pose 1 for "2" and pose 0 for "5".
    int facenum = strtonum(nums);
    List<int> pos1 = JsonConvert.DeserializeObject<List<int>>(af["p_face_c13"]);
    int posenum = 0;
    if (facenum < pos1.Count)
    {
      posenum = pos1[facenum];
    }
    GameObject ui_face = GameObject.Find("ui_face");
    if (ui_face)
    {
      Animator an = ui_face.GetComponent<Animator>();
      if (an.GetInteger("posenum") != posenum)
      {
        an.SetInteger("posenum", posenum);
        // The 0.3 s wait lets the animator reach the new pose before the face sprite changes.
        yield return new WaitForSeconds(0.3f);
      }
    }
    // ui_face is tested again because disface may destroy it during the wait; Unity's truth test
    // on a destroyed object is false.
    if (ui_face)
    {
      GameObject tempface = Instantiate(myload("fg/ui_faceimg", typeof(GameObject))) as GameObject;
      GameObject face0 = ui_face.transform.Find("spine/neck/face").gameObject;
      tempface.transform.SetParent(face0.transform);
      Resources.UnloadUnusedAssets();
      // The new face sits at z -0.01 in front of the current faceimg, so fading it in cross-fades
      // the expression.
      tempface.transform.localPosition = new Vector3(0, 0, -0.01f);
      tempface.transform.localScale = new Vector3(1f, 1f, 1f);
      tempface.transform.localRotation = Quaternion.identity;
      tempface.GetComponent<SpriteRenderer>().sprite = myload("fg/face_c13_face" + facenum, typeof(Sprite)) as Sprite;
      tempface.name = "tempface";
      StartCoroutine(this.spriteFadeIn(tempface, 0.3f, "clearface0"));
    }
    yield return null;
  }

  void clearface0()
  {
    mylog("clearface0");
    GameObject ui_face = GameObject.Find("ui_face");
    if (!ui_face)
    {
      return;
    }
    GameObject face0 = ui_face.transform.Find("spine/neck/face").gameObject;
    // Finishes the cross-fade: the old faceimg is destroyed and tempface takes its name, with z
    // reset to 0 so the next tempface again lies in front.
    Destroy(face0.transform.Find("faceimg").gameObject);
    GameObject tempface = face0.transform.Find("tempface").gameObject;
    tempface.name = "faceimg";
    tempface.transform.localPosition = new Vector3(0, 0, 0);
  }

  IEnumerator showface(string nums)
  {
    mylog("showface");
    if (!GameObject.Find("ui_face"))
    {
      // A new face starts 4 units left of fx and slides 3.5 units right over about 0.3 s (about
      // 11.7 units per second), ending at or just past fx - 0.5. There is no clamp on the last
      // frame.
      float x = fx - 4f;
      GameObject clone = Instantiate(myload("fg/face_c13", typeof(GameObject)) as GameObject);
      clone.transform.SetParent(transform);
      Resources.UnloadUnusedAssets();
      clone.transform.localPosition = new Vector3(x, -4, -40f);
      clone.transform.localScale = new Vector3(1f, 1f, 1f);
      clone.name = "ui_face";
      float time = 0.3f;
      float nx = 3.5f;
      clone.transform.Find("spine/neck/face/faceimg").gameObject.GetComponent<SpriteRenderer>().sprite = myload("fg/face_c13_face" + nums, typeof(Sprite)) as Sprite;
      // The clone test ends the slide if disface destroys the face partway.
      while (clone && clone.transform.localPosition.x < x + nx)
      {
        float dx = clone.transform.localPosition.x + (Time.deltaTime / time) * nx;
        clone.transform.localPosition = new Vector3(dx, -4, -40f);
        yield return null;
      }
    }
    // changeface0 runs in both cases. On a fresh face it sets the pose and re-applies the same
    // sprite as a cross-fade.
    StartCoroutine(this.changeface0(nums));
  }

  IEnumerator disface()
  {
    GameObject clone = GameObject.Find("ui_face");
    if (clone)
    {
      float time = 0.3f;
      // Slides the face 3.5 units left of where it is now, over about 0.3 s, then destroys it.
      float nx = -3.5f;
      float x = clone.transform.localPosition.x;
      while (clone && clone.transform.localPosition.x > x + nx)
      {
        float dx = clone.transform.localPosition.x + (Time.deltaTime / time) * nx;
        clone.transform.localPosition = new Vector3(dx, -4, -40f);
        yield return null;
      }
      Destroy(clone);
    }
  }

  void setfriende1()
  {
    // Example: tempnum "0" writes key "cha0friende1", which has no underscore, unlike "cha0_name".
    sf["cha" + tf["tempnum"] + "friende1"] = "2";
  }

  void showch(string text)
  {
    // Text builds up in chtext over several calls and is shown only when chp runs.
    this.chtext += text;
  }

  void chp()
  {
    mylog(chtext);
    // Lays out one page: the whole of chtext is placed, then characters are cut from the end until
    // the text's preferred height fits the box. The removed tail goes to cuttext for the next
    // page.
    GameObject clone = GameObject.Find("ui_talk").transform.Find("image/Text0").gameObject;
    RectTransform cloneRT = clone.GetComponent<RectTransform>();
    Text cloneT = clone.GetComponent<Text>();
    settext(cloneT,chtext);
    int num1 = 1;
    int num2 = 0;
    if (mylanguage == "CHS/" || mylanguage == "CHZ/")
    {
      // Chinese text first keeps at most 63 characters, then one fewer on each pass. Example: 80
      // characters give num1 17, keeping 63; if that is still too tall, 62 are kept.
      num1 = chtext.Length - 63;
      if (num1 < 1)
      {
        num1 = 1;
      }
    }
    else if (mylanguage == "EN/")
    {
      // English text is cut at a space or one of the marks ".,-". The backward search starts at
      // index length-num2-1, where num2 is length-122 and at least 0, and moves one character
      // earlier on each pass until the page fits; with no mark after the first character the text
      // is cut at the search start. The separator begins the next page.
      num2 = chtext.Length - 122;
      if (num2 < 0)
      {
        num2 = 0;
      }
    }
    // cuttext changes only inside this loop, so text that fits at once leaves cuttext as endp last
    // set it.
    while (cloneT.preferredHeight > cloneRT.rect.height)
    {
      if (mylanguage == "CHS/" || mylanguage == "CHZ/")
      {
        string s1 = chtext.Substring(0, chtext.Length - num1);
        cuttext = chtext.Substring(chtext.Length - num1);
        settext(cloneT,s1);
        num1 += 1;
      }
      else if (mylanguage == "EN/")
      {
        char[] separator = " .,-".ToCharArray();
        int num0 = chtext.LastIndexOfAny(separator, chtext.Length - num2 - num1);
        if (num0 < 1)
        {
          num0 = chtext.Length - num2 - num1;
        }
        string s1 = chtext.Substring(0, num0);
        cuttext = chtext.Substring(num0);
        settext(cloneT, s1);
        num1 += 1;
      }
    }
    // The page fades in over 0.08 s, and only then does chp1 accept taps.
    StartCoroutine(this.FadeIn(clone, 0.08f, "chp1"));
  }

  void chp1()
  {
    mylog("chp1");
    GameObject clone = Instantiate(myload("ui/screentouch", typeof(GameObject))) as GameObject;
    // A full-size touch button under ui_talk/sc turns the next tap into endp.
    clone.transform.SetParent(GameObject.Find("ui_talk").transform.Find("sc"));
    Resources.UnloadUnusedAssets();
    RectTransform cloneRT = clone.GetComponent<RectTransform>();
    cloneRT.anchoredPosition = new Vector3(0f, 0f, 0f);
    cloneRT.offsetMin = new Vector2(0f, 0f);
    cloneRT.offsetMax = new Vector2(0f, 0f);
    clone.transform.localPosition = new Vector3(1, 1, 1);
    clone.transform.localScale = new Vector3(1f, 1f, 1);
    clone.name = "screentouch";
    Button b = clone.GetComponent<Button>();
    b.onClick.AddListener(delegate ()
    {
      endp();
    });
  }

  void endp()
  {
    mylog("endp");
    string func = string.Empty;
    // The touch object is removed first, so a second tap cannot run endp twice.
    Destroy(GameObject.Find("screentouch"));
    if (cuttext != String.Empty)
    {
      func = "chp";
    }
    else
    {
      func = "readscript";
    }

    // The leftover becomes the next page. Example: 100 Chinese characters with 63 fitting gives
    // pages of 63 and 37, then readscript.
    chtext = cuttext;
    cuttext = String.Empty;

    GameObject clone = GameObject.Find("ui_talk").transform.Find("image/Text0").gameObject;
    // The page fades out over 0.08 s before chp or readscript runs.
    StartCoroutine(this.FadeOut(clone, 0.08f, func, 0f, 0f, false));
  }

  void chr()
  {
    chtext += "\n";//换行
  }

  void ftalk(string text,string wait)
  {
    GameObject clone = Instantiate(myload("ui/ui_ftalk", typeof(GameObject)) as GameObject);
    clone.transform.SetParent(myui.transform);
    Resources.UnloadUnusedAssets();
    clone.transform.localPosition = new Vector3(0f, 0f, 0f);
    clone.transform.localScale = new Vector3(1f, 1f, 1f);
    RectTransform cloneRT = clone.GetComponent<RectTransform>();
    cloneRT.offsetMax = new Vector2(0f, 0f);
    cloneRT.offsetMin = new Vector2(0f, 0f);
    clone.name = "ui_ftalk";
    settext(clone.transform.Find("Text").GetComponent<Text>(), text);
    // With wait "1" the message stays until tapped. Otherwise it fades in over 0.4 s, holds 1 s
    // through ftalk1 and closes by itself. Both paths end in disftalk, which resumes the script.
    if (wait == "1")
    {
      Button b = clone.GetComponent<Button>();
      b.onClick.AddListener(delegate ()
      {
        disftalk();
      });
      StartCoroutine(this.FadeIn(clone, 0.4f));
    }
    else
    {
      StartCoroutine(this.FadeIn(clone, 0.4f, "ftalk1"));
    }
  }

  void ftalk1()
  {
    StartCoroutine(this.waittime0(1f,"disftalk"));
  }
  void disftalk()
  {
    GameObject clone = GameObject.Find("ui_ftalk");
    StartCoroutine(this.FadeOut(clone, 0.4f, "readscript", 0f, 0f, true));
  }
  //获取af数据
  void afset()
  {
    // With no network, the language's "nonet" text is shown and afset is passed as the alert's
    // follow-up. With network, the language code (for example "EN/", slash included) and the app
    // version are posted as JSON, naming afset1 and afset as callbacks.
    mylog("afset");
    if (!checknet())
    {
      TextAsset txr = Resources.Load(mylanguage + "nonet", typeof(TextAsset)) as TextAsset;
      showalert(txr.text, "afset", false, false);
      return;
    }
    string postdata = "{\"la\":\"" + mylanguage + "\",\"version\":\"" + Application.version + "\"}";
    StartCoroutine(this.getpost("getaf.php", false, "afset1", "afset", string.Empty, string.Empty, postdata));
  }

  void lrx()
  {
    // The orthographic half-width is aspect times size. Example: size 5.4 and aspect 16/9 give
    // 9.6, so lx -6, rx 6, fx -8. Aspect 2 gives 10.8, so lx -7.2, rx 7.2, fx -9.2: wider screens
    // spread the slots further out.
    float sizeOfCamera = Camera.main.GetComponent<Camera>().orthographicSize;
    float widthOfCamera = Camera.main.aspect * sizeOfCamera;
    this.lx = 9.6f - widthOfCamera - 6f;
    this.rx = -lx;
    this.fx = 9.6f - widthOfCamera - 8f;
  }

  void afset1()
  {
    sf.clear();
    // Parses the JSON string in tf["sf"] into af, then recomputes the slot positions.
    af.setvalues(JsonConvert.DeserializeObject<Dictionary<string, string>>(tf["sf"]));
    this.lrx();
    if (af["onrestart"] == "1")
    {
      // The return stops the startup chain here, so afset1_1 does not run.
      showalert(af["alert_onrestart"], string.Empty, false, true);
      return;
    }
    if (af["unc"] == "1")
    {
      showalert(af["alert_wrongid"], string.Empty, false, false);
      this._username = string.Empty;
      this._pw = string.Empty;
      PlayerPrefs.SetString("username", this._username);
      PlayerPrefs.SetString("pw", this._pw);
      PlayerPrefs.Save();
    }
    if (af["unc"] == "2")
    {
      showalert(af["alert_wrongid1"], string.Empty, false, false);
      this._username = string.Empty;
      this._pw = string.Empty;
      PlayerPrefs.SetString("username", this._username);
      PlayerPrefs.SetString("pw", this._pw);
      PlayerPrefs.Save();
    }
    this.afset1_1();

  }
  void afset1_1()
  {
    // Requests getreward.php, naming afset2 and afset1_1 as callbacks. afset2 then loads the JSON
    // in tf["sf"] into sf and calls cleartostart.
    this.StartCoroutine(this.getpost("getreward.php", false, "afset2", "afset1_1"));
  }
  void afset2()
  {
    sf.setvalues(JsonConvert.DeserializeObject<Dictionary<string, string>>(tf["sf"]));
    this.cleartostart();
  }
  //在androidact的输入框中每4位后插入空格
  IEnumerator checkact()
  {
    // Runs every frame until creatdone is set and checks only lengths 4 and 9, so this loop adds
    // at most two spaces. Example: "ABCD" becomes "ABCD ".
    while (!this.creatdone)
    {
      InputField input1 = GameObject.Find("ui_androidact").transform.Find("Image/InputField").gameObject.GetComponent<InputField>();
      string name1 = input1.GetComponent<InputField>().text;
      if (name1.Length == 4)
      {
        name1 += " ";
        input1.GetComponent<InputField>().text = name1;
      }
      else if (name1.Length == 9)
      {
        name1 += " ";
        input1.GetComponent<InputField>().text = name1;
      }
      yield return null;
    }
  }

  void enterandroidact()
  {
    // The body posted is the string in tf["tempitem"], with disandroidact and enterandroidact
    // named as callbacks.
    this.StartCoroutine(this.getpost("enterandroidact.php", true, "disandroidact", "enterandroidact", string.Empty, string.Empty, tf["tempitem"]));
  }
  void disandroidact()
  {
    // onandroidact "2" fades the panel out and restarts through cleartostart. Any other value
    // shows an alert and turns the submit button back on for another try.
    if (sf["onandroidact"] == "2")
    {
      StartCoroutine(this.FadeOut(GameObject.Find("ui_androidact"), 0.3f, "cleartostart", 0f, 0f, true));
    }
    else
    {
      showalert(af["wrongactnum"], string.Empty, false, false);
      GameObject.Find("ui_androidact").transform.Find("Image/Button").gameObject.GetComponent<Button>().interactable = true;
    }
  }

  void testevent0()
  {

    Dictionary<string, string> tempdic = new Dictionary<string, string>();
    // Builds a fixed test request: Chinese language "CHZ/", character slot 0 and preset sf values
    // are posted to testevent.php, and testevent runs next.
    mylanguage = "CHZ/";

    tf["tempnum"] = "0";
    tempdic["chara"] = "2";
    tempdic["type"] = "0";
    tempdic["fori"] = "0";
    tempdic["ta"] = "0";
    tempdic["sis"] = "0";
    tempdic["op"] = "0";
    tempdic["fami"] = "0";
    tempdic["tag"] = "test";
    tempdic["num"] = "0";
    sf["temp8"] = "张大虎";
    sf["cha0_temp10"] = "张大虎";
    sf["cha0_temp11"] = "阿虎";
    sf["time"] = "1";
    string postdata = JsonConvert.SerializeObject(tempdic);
    StartCoroutine(this.getpost("testevent.php", true, "testevent","","","",postdata));
  }

  void testevent()
  {
    fgtalk.Clear();
    // fgtalk is rebuilt from the JSON in af["fg_name"]. Unless the character is marked "1" in
    // cha0_is1pic, its name maps to the foreground id "cha".
    fgtalk = JsonConvert.DeserializeObject<Dictionary<string, string>>(af["fg_name"]);
    if (sf["cha0_is1pic"] != "1")
    {
      fgtalk[sf["cha0_name"]] = "cha";
    }
    StartCoroutine(testevent1());
  }

  IEnumerator testevent1()
  {
    StartCoroutine(this.creatcha("cha0"));
    // Waits for creatcha to set creatdone before the script text is loaded through readks and run.
    while (!this.creatdone)
    {
      yield return null;
    }
    tf["tempnum"] = "0";
    sf["heroine_name"] = "婉兒";
    sf["vnum"] = "0";
    sf["temp1"] = "aaa";
    readks(sf["text"]);
    readscript(scriptnum);
  }

  void showstart()
  {
    mylog("showstart");
    playbgm("bgm3");
    Sprite bgs0 = myload("bg/open0", typeof(Sprite)) as Sprite;
    Sprite bgs1 = myload("bg/open1", typeof(Sprite)) as Sprite;
    GameObject clone2 = myload("bg/open2", typeof(GameObject)) as GameObject;
    GameObject clone3 = myload("ui/openlogo", typeof(GameObject)) as GameObject;
    GameObject bg0 = new GameObject();
    bg0.transform.SetParent(transform);
    bg0.AddComponent<SpriteRenderer>();
    bg0.GetComponent<SpriteRenderer>().sprite = bgs0;
    bg0.name = "open0";
    bg0.transform.localPosition = new Vector3(0, 0, 0f);
    // Backgrounds scale up only on screens wider than 16:9 (1.778). Example: aspect 2.0 gives
    // scale 2.0/1.778 ≈ 1.125.
    float bglocalscale = 1f;
    if (Camera.main.aspect > 1.778f)
    {
      bglocalscale = Camera.main.aspect / 1.778f;
    }
    bg0.transform.localScale = new Vector3(bglocalscale, bglocalscale, 1f);
    // Opening chain: open0 fades in over 1.5 s. showstart1 puts open1 behind it and fades open0
    // out over 0.3 s. showstart2 puts open2 behind that and fades open1 out over 1.5 s. showstart3
    // fades the logo in and then calls showstart4.
    this.StartCoroutine(this.spriteFadeIn(bg0, 1.5f, "showstart1"));

  }

  void showstart1()
  {
    mylog("showstart1");
    Sprite bgs1 = myload("bg/open1", typeof(Sprite)) as Sprite;
    GameObject bg1 = new GameObject();
    bg1.transform.SetParent(transform);
    bg1.AddComponent<SpriteRenderer>();
    bg1.GetComponent<SpriteRenderer>().sprite = bgs1;
    bg1.name = "open1";
    // z 0.1 sets open1 behind open0 at z 0, so it shows through as open0 fades.
    bg1.transform.localPosition = new Vector3(0, 0, 0.1f);
    float bglocalscale = 1f;
    if (Camera.main.aspect > 1.778)
    {
      bglocalscale = Camera.main.aspect / 1.778f;
    }
    bg1.transform.localScale = new Vector3(bglocalscale, bglocalscale, 1f);
    StartCoroutine(this.spriteFadeOut(GameObject.Find("open0"), 0.3f, "showstart2"));
  }

  void showstart2()
  {
    mylog("showstart2");
    GameObject clone = Instantiate(myload("bg/open2", typeof(GameObject)) as GameObject);
    clone.name = "open2";
    clone.transform.SetParent(transform);
    clone.transform.localPosition = new Vector3(0, 0, 0.2f);
    float bglocalscale = 1f;
    if (Camera.main.aspect > 1.778)
    {
      bglocalscale = Camera.main.aspect / 1.778f;
    }
    clone.transform.localScale = new Vector3(bglocalscale, bglocalscale, 1f);
    StartCoroutine(this.spriteFadeOut(GameObject.Find("open1"), 1.5f, "showstart3"));
  }

  void showstart3()
  {
    mylog("showstart3");
    GameObject openlogo = Instantiate(myload("ui/openlogo", typeof(GameObject)) as GameObject);
    openlogo.transform.SetParent(myui.transform);
    Resources.UnloadUnusedAssets();
    RectTransform openlogoRT = openlogo.GetComponent<RectTransform>();
    openlogoRT.transform.localScale = new Vector3(1f, 1f, 1f);
    openlogoRT.transform.localPosition = new Vector3(0, 0, 0);
    // The logo is placed in the UI canvas with a fixed anchored offset and fades in while the
    // "opse" sound plays.
    openlogoRT.anchoredPosition = new Vector2(-318f, -399f);
    openlogo.name = "openlogo";
    playse1("opse", "0", false);
    StartCoroutine(this.FadeIn(openlogo, 0.3f, "showstart4"));
  }
}
