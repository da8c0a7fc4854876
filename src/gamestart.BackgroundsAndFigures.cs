/*
 * Stages backgrounds and character figures for scripted scenes, as coroutines and helpers on the
 * gamestart component. Backgrounds are swapped under a cover object named "bgb" whose "bgbg"
 * sprite fades. Figures are created as "fg_<pos>" objects and tracked by position in fgstorage,
 * which changefaced, changeface, showfg and disfg all read and rewrite. A face change fades a
 * "tempface" child in over the current "faceimg"; clearface then swaps it in and sets creatdone,
 * which showfg polls before it finishes. fadeinbg, fadeoutbg, showfg and disfg end by calling
 * readscript with the scriptnum captured at their start when given "readscript", or else
 * SendMessage with the named method.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Anima2D;
using Newtonsoft.Json;
using UnityEngine;

public partial class gamestart : MonoBehaviour
{
    /// <summary>
    /// Swaps to background name0 behind a fading cover. When name0 already matches the tf "bg"
    /// entry, all loading and fading is skipped and only the callback runs.
    /// </summary>
    IEnumerator fadeinbg(string name0, string func, float time = 0.8f, float x = 0f, float y = 0f)
    {
        // scriptnum is read before the first yield, so the callback resumes with the value from
        // when the fade began rather than whatever it holds frames later.
        int nn = 0;if (func == "readscript") { nn = scriptnum; }
        mylog("fadeinbg_" + name0);
        if (tf["bg"] != name0)
        {
            // The name is recorded before the fade finishes, so a second call for the same
            // background during the fade takes the skip path.
            tf["bg"] = name0;
            GameObject clone;
            float sc = 1;
            // Screens wider than about 16:9 scale the background up to fill the width. An aspect
            // of 2.0 gives sc = 2.0 / 1.778 ≈ 1.125, while exact 16:9 (1.7777…) stays below the
            // 1.778 threshold and keeps sc at 1.
            if (Camera.main.aspect > 1.778)
            {
                sc = Camera.main.aspect / 1.778f;
            }
            // An existing cover is reused, so consecutive swaps don't stack covers. The cover sits
            // under root at z -20, against the background's z 0.
            if (!GameObject.Find("bgb"))
            {
                clone = GameObject.Instantiate((GameObject)myload("bg/bgb", typeof(GameObject)));
                clone.transform.SetParent(GameObject.Find("root").transform);
                clone.transform.localScale = new Vector3(sc, sc, 1);
                clone.transform.localPosition = new Vector3(0, 0, -20);
                clone.name = "bgb";
            }
            else
            {
                clone = GameObject.Find("bgb");
            }
            if (GameObject.Find("bg"))
            {
                GameObject.Destroy(GameObject.Find("bg"));
            }
            // The new background is built in the same frame in which the cover's alpha is set to 1
            // below, before any yield, so the old and new backgrounds are never shown one after
            // another without the cover.
            var clone2 = GameObject.Instantiate((GameObject)myload("bg/" + name0, typeof(GameObject)));
            clone2.transform.SetParent(GameObject.Find("root").transform);
            Resources.UnloadUnusedAssets();
            clone2.transform.localPosition = new Vector3(x, y, 0);
            clone2.transform.localScale = new Vector3(sc, sc, 1);
            clone2.name = "bg";
            var s1 = clone.transform.Find("bgbg").GetComponent<SpriteRenderer>();
            s1.color = new Color(1, 1, 1, 1);
            var alpha = 1f;
            // Alpha drops by deltaTime / time each frame and is clamped at 0. With time 0.8 at 60
            // fps that is about 0.021 per frame, or about 48 frames. The loop also stops if the
            // sprite renderer has been destroyed.
            while (s1 && alpha > 0)
            {
                alpha -= Time.deltaTime / time;
                if (alpha < 0)
                {
                    alpha = 0;
                }
                s1.color = new Color(1, 1, 1, alpha);
                yield return null;
            }
            mylog("fadeinbgend");
            // The cover is removed once the new background is revealed; the next fadeinbg creates
            // a fresh one.
            GameObject.Destroy(clone);
            yield return null;
        }
        // An empty func ends quietly. "readscript" is called directly because it takes the
        // captured number, while any other name goes through SendMessage on this GameObject with
        // no argument.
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
    /// Fades the screen to the cover and then clears the whole stage. The tf "bg" entry and
    /// fgstorage are emptied up front, an existing cover is replaced by a fresh one that starts
    /// transparent, and after the fade every child of root is destroyed.
    /// </summary>
    IEnumerator fadeoutbg(string func, float time = 0.8f)
    {
        mylog("fadeoutbg_");
        int nn = 0;
        if (func == "readscript") { nn = scriptnum; }
        tf["bg"] = string.Empty;
        if (GameObject.Find("bgb"))
        {
            GameObject.Destroy(GameObject.Find("bgb"));
        }
        // Clearing fgstorage here means later face changes and slides find no figures, even though
        // the figure objects are only destroyed after the fade.
        fgstorage.Clear();
        float sc = 1;
        if (Camera.main.aspect > 1.778)
        {
            sc = Camera.main.aspect / 1.778f;
        }
        var clone = (GameObject)GameObject.Instantiate(myload("bg/bgb", typeof(GameObject)));
        clone.transform.SetParent(GameObject.Find("root").transform);
        clone.transform.localScale = new Vector3(sc, sc, 1);
        clone.transform.localPosition = new Vector3(0, 0, -20);
        clone.name = "bgb";
        var s1 = clone.transform.Find("bgbg").GetComponent<SpriteRenderer>();
        s1.color = new Color(1, 1, 1, 0);
        // The reverse of fadeinbg's fade: alpha rises by deltaTime / time per frame and is clamped
        // at 1, so with the default 0.8 s the cover is opaque after about 0.8 s.
        var alpha = 0f;
        while (alpha < 1)
        {
            alpha += Time.deltaTime / time;
            if (alpha > 1)
            {
                alpha = 1;
            }
            s1.color = new Color(1, 1, 1, alpha);
            yield return null;
        }
        mylog("fadeoutbg");
        GameObject p = GameObject.Find("root");
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
        // and the index a stays valid. The cover is itself a child of root and is removed here as
        // well.
        for (int a = 0; a < p.transform.childCount; a++)
        {
            GameObject.Destroy(p.transform.GetChild(a).gameObject);
        }
        // One frame passes so the destroyed objects are gone before the callback can build new
        // ones.
        yield return null;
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
    /// Replaces the background at once, with no cover or fade. Unlike fadeinbg, the copy is
    /// parented to this component's transform rather than root. The tf "bg" entry is left
    /// untouched, so fadeinbg's skip check still compares against the name fadeinbg last set.
    /// </summary>
    void showbgback(string name0, float x = 0f, float y = 0f)
    {
        mylog("showbgback_" + name0);
        if (GameObject.Find("bg"))
        {
            GameObject.Destroy(GameObject.Find("bg"));
        }
        var clone = GameObject.Instantiate((GameObject)myload("bg/" + name0, typeof(GameObject)));
        clone.transform.SetParent(transform);
        Resources.UnloadUnusedAssets();
        float sc = 1;
        if (Camera.main.aspect > 1.778)
        {
            sc = Camera.main.aspect / 1.778f;
        }
        clone.transform.localPosition = new Vector3(x, y, 0);
        clone.transform.localScale = new Vector3(sc, sc, 1);
        clone.name = "bg";
    }
    /// <summary>
    /// Removes the current background immediately, without touching the cover or the tf "bg" entry.
    /// </summary>
    void disbgback()
    {
        mylog("disbgback_");
        if (GameObject.Find("bg"))
        {
            GameObject.Destroy(GameObject.Find("bg"));
        }
    }
    /// <summary>
    /// Sets a figure's face sprite at once, with no pose change or fade. showfg uses this so a new
    /// figure appears with the requested face. Nothing happens when fgstorage has no entry for pos
    /// or no face bone is found. Otherwise the object "fg_&lt;pos&gt;" must exist, since clone0 is
    /// used without a check, and the stored name needs at least three characters for Substring.
    /// </summary>
    void changefaced(string pos, string facenums)
    {
        if (fgstorage.ContainsKey(pos))
        {
            var name0 = fgstorage[pos];
            string name1 = "fg_" + pos;
            // Figures whose stored name starts with "cha" use face sprites keyed by "cha" plus the
            // tf "tempnum" entry, not by their own stored name.
            if (name0.Substring(0, 3) == "cha")
            {
                name0 = "cha" + tf["tempnum"];
            }
            var clone0 = GameObject.Find(name1);
            Transform temp3 = clone0.transform.Find("spine0/spine1/spine2/neck/face");
            // flag0 stays true only when the first bone path exists. That rig reads its sprite
            // from the preloaded faceimg dictionary under a key such as "cha1face2". The two other
            // rigs load a sprite such as "fg/fg_c1_face2".
            var flag0 = true;
            if (!temp3)
            {
                flag0 = false;
                temp3 = clone0.transform.Find("spine/chest/neck/face");
            }
            if (!temp3)
            {
                flag0 = false;
                temp3 = clone0.transform.Find("spine/spine1/chest/neck/face");
            }
            if (!temp3)
            {
                flag0 = false;
                return;
            }
            // The face bone must have a child named "faceimg"; clearface restores that name after
            // each fade.
            var face0 = temp3.Find("faceimg").gameObject;
            if (flag0)
            {
                face0.GetComponent<SpriteRenderer>().sprite = faceimg[name0 + "face" + facenums];
            }
            else
            {
                face0.GetComponent<SpriteRenderer>().sprite = (Sprite)myload("fg/" + name0 + "_face" + facenums, typeof(Sprite));
            }
        }
    }
    /// <summary>
    /// Changes a figure's face with a pose update and a 0.3 s fade. The new face is a separate
    /// "tempface" object that fades in over the old "faceimg". spriteFadeIn is given clearface and
    /// the figure name, and clearface is what replaces faceimg with tempface. With inm true the 0.4
    /// s wait after a pose change is skipped, as in showfg.
    /// </summary>
    IEnumerator changeface(string pos, string facenums, bool inm = false)
    {
        mylog("changeface");
        if (fgstorage.ContainsKey(pos))
        {
            var name0 = fgstorage[pos];
            var facenum = strtonum(facenums);
            var name1 = "fg_" + pos;
            var clone0 = GameObject.Find(name1);
            var name2 = name0;
            // For "cha" figures, both the sprite key and the pose table name are rebuilt from the
            // tf "tempnum" entry. The table key becomes "p_chara" plus the value that sf holds for
            // that character.
            if (name0.Substring(0, 3) == "cha")
            {
                name0 = "cha" + tf["tempnum"];
                name2 = "chara" + sf["cha" + tf["tempnum"] + "_chara"];
            }
            // The af entry is a JSON list of ints that maps face number to pose. With [0,0,1],
            // face 2 gives pose 1, while a face number past the end, such as 5, falls back to pose
            // 0.
            List<int> sh1 = JsonConvert.DeserializeObject<List<int>>(af["p_" + name2]);
            var posenum = 0;
            if (facenum < sh1.Count)
            {
                posenum = sh1[facenum];
            }
            if (name0.Substring(0, 3) == "cha")
            {
                var an = clone0.GetComponent<Animator>();
                // The Animator is only updated and waited on when the pose actually changes, so a
                // face change within the same pose starts its fade at once. The hair has its own
                // Animator under the face bone and gets the same pose.
                if (an.GetInteger("posenum") != posenum)
                {
                    an.SetInteger("posenum", posenum);
                    an = clone0.transform.Find("spine0/spine1/spine2/neck/face/hair").GetComponent<Animator>();
                    an.SetInteger("posenum", posenum);
                    if (!inm)
                    {
                        yield return new WaitForSeconds(0.4f);
                    }
                }
                // clone0 is checked again after the possible wait. The new face copies the body's
                // SpriteMeshInstance tint with alpha 0, so it fades in matching the figure,
                // including the tint showfg applies when sf "time" is "3".
                if (clone0)
                {
                    var sh2 = (GameObject)GameObject.Instantiate(myload("body/faceimg", typeof(GameObject)));
                    var face0 = clone0.transform.Find("spine0/spine1/spine2/neck/face").gameObject;
                    sh2.transform.SetParent(face0.transform);
                    sh2.tag = "cha";
                    var temp2 = clone0.GetComponent<SpriteMeshInstance>().color;
                    sh2.GetComponent<SpriteRenderer>().color = new Color(temp2.r, temp2.g, temp2.b, 0);
                    Resources.UnloadUnusedAssets();
                    // A z of -0.02 keeps the new face apart from the old faceimg while both are
                    // shown; clearface resets it to 0.
                    sh2.transform.localPosition = new Vector3(0, 0, -0.02f);
                    sh2.transform.localScale = new Vector3(1, 1, 1);
                    sh2.transform.localRotation = Quaternion.identity;
                    sh2.GetComponent<SpriteRenderer>().sprite = faceimg[name0 + "face" + facenum];
                    sh2.name = "tempface";
                    StartCoroutine(spriteFadeIn(sh2, 0.3f, "clearface", name1));
                }
            }
            else
            {
                var an = clone0.GetComponent<Animator>();
                if (an.GetInteger("posenum") != posenum)
                {
                    an.SetInteger("posenum", posenum);
                    if (!inm)
                    {
                        yield return new WaitForSeconds(0.4f);
                    }
                }
                if (clone0)
                {
                    var sh2 = (GameObject)GameObject.Instantiate(myload("body/faceimg", typeof(GameObject)));
                    // Non-"cha" rigs have either a spine/chest or a spine/spine1/chest bone chain;
                    // the second path is used when the first is absent.
                    var facepath = "spine/chest/neck/face";
                    if (!clone0.transform.Find(facepath))
                    {
                        facepath = "spine/spine1/chest/neck/face";
                    }
                    var face0 = clone0.transform.Find(facepath).gameObject;
                    sh2.tag = name0;
                    var temp2 = clone0.GetComponent<SpriteMeshInstance>().color;
                    sh2.GetComponent<SpriteRenderer>().color = new Color(temp2.r, temp2.g, temp2.b, 0);
                    // Unlike the "cha" branch, this waits until any earlier tempface under this
                    // face is gone before parenting the new one. A second call therefore waits for
                    // the earlier clearface, and clearface never has two tempface children to
                    // choose from.
                    while (face0.transform.Find("tempface"))
                    {
                        yield return null;
                    }
                    sh2.transform.SetParent(face0.transform);
                    Resources.UnloadUnusedAssets();
                    sh2.transform.localPosition = new Vector3(0, 0, -0.02f);
                    sh2.transform.localScale = new Vector3(1, 1, 1);
                    sh2.transform.localRotation = Quaternion.identity;
                    sh2.GetComponent<SpriteRenderer>().sprite = (Sprite)myload("fg/" + name0 + "_face" + facenum, typeof(Sprite));
                    sh2.name = "tempface";
                    StartCoroutine(spriteFadeIn(sh2, 0.3f, "clearface", name1));
                }
            }
        }
    }
    /// <summary>
    /// Completes a face fade: the old faceimg is destroyed, and tempface takes its name and z 0.
    /// creatdone is set first so showfg's wait loop ends even when the figure is gone. Otherwise
    /// the face bone, faceimg and tempface must all exist.
    /// </summary>
    void clearface(string name0)
    {
        mylog("clearface");
        creatdone = true;
        var clone = GameObject.Find(name0);
        if (!clone)
        {
            return;
        }
        GameObject face0;
        // The bone chains are checked in the order spine/chest, then spine/spine1, then
        // spine0/spine1/spine2.
        if (clone.transform.Find("spine") && clone.transform.Find("spine/chest"))
        {
            face0 = clone.transform.Find("spine/chest/neck/face").gameObject;
        }
        else if (clone.transform.Find("spine/spine1"))
        {
            face0 = clone.transform.Find("spine/spine1/chest/neck/face").gameObject;
        }
        else
        {
            face0 = clone.transform.Find("spine0/spine1/spine2/neck/face").gameObject;
        }
        // The old faceimg is found before tempface is renamed, so this Find can't pick up the new
        // face.
        GameObject.Destroy(face0.transform.Find("faceimg").gameObject);
        var sh2 = face0.transform.Find("tempface").gameObject;
        sh2.name = "faceimg";
        sh2.transform.localPosition = new Vector3(0, 0, 0);
    }
    /// <summary>
    /// Creates a figure at elm "pos" and brings it on stage by one of three transitions. With
    /// "page" equal to "back" it is placed after one frame, with "move" other than "1" it is
    /// revealed by a background fade, and otherwise it slides in. elm must hold "storage" and
    /// "page", plus "move" unless page is "back". "n" defaults to "0" and "pos" to "c". The
    /// figure's face then fades through changeface, and the callback waits for clearface.
    /// </summary>
    IEnumerator showfg(Dictionary<string, string> elm, string temp1 = "")
    {
        mylog("showfg_" + elm["storage"]);
        int nn = 0;if (temp1 == "readscript") { nn = scriptnum; }
        if (!elm.ContainsKey("n"))
        {
            elm["n"] = "0";
        }
        if (!elm.ContainsKey("pos"))
        {
            elm["pos"] = "c";
        }
        // cha is storage plus the tf "tempnum" entry. When sf marks that character as a single
        // picture, storage is replaced by sf's picture name before anything is loaded.
        var cha = elm["storage"] + tf["tempnum"];
        if (sf[cha + "_is1pic"] == "1")
        {
            elm["storage"] = sf[cha + "_pic"];
        }
        var storage = elm["storage"];
        // Variant names are reduced to a shared base name: "fg_c1h" becomes "fg_c1", and any
        // longer name starting with "fg_poet", such as "fg_poet2", becomes "fg_poet". fgstorage,
        // the fgy_/fgj_/fgjj_ offsets and the tint tag all use the base name, while the prefab is
        // still loaded by the full name.
        if (elm["storage"] == "fg_c1h")
        {
            storage = "fg_c1";
        }
        else if (elm["storage"] == "fg_zkh")
        {
            storage = "fg_zk";
        }
        else if (elm["storage"] == "fg_hxh")
        {
            storage = "fg_hx";
        }
        else if (elm["storage"].Length > 7 && elm["storage"].Substring(0, 7) == "fg_poet")
        {
            storage = "fg_poet";
        }
        fgstorage[elm["pos"]] = storage;
        GameObject clone;
        float y;
        // Names starting with "cha" are built by getcha and take their height from sf. Other
        // figures load a prefab and take their height from af's "fgy_" entry for the base name.
        if (elm["storage"].Substring(0, 3) == "cha")
        {
            clone = getcha(cha);
            y = strtonumf(sf[cha + "_height"]);
        }
        else
        {
            var clone0 = (GameObject)myload("fg/" + elm["storage"], typeof(GameObject));
            // When the prefab can't be loaded, the callback still runs and the coroutine ends, so
            // the script continues without the figure.
            if (!clone0)
            {
                if (temp1 != string.Empty)
                {
                    if (temp1 == "readscript")
                    {
                        readscript(nn);
                    }
                    else
                    {
                        SendMessage(temp1);
                    }
                }
                yield break;
            }
            clone = GameObject.Instantiate(clone0, new Vector3(0, 0, 0), Quaternion.identity);
            y = strtonumf(af["fgy_" + storage]);
        }
        // Heights are lowered by 0.6, and by 0.2 more at aspect 2 or wider. An fgy value of 1.0
        // places the figure at 0.4, or at 0.2 on a 2:1 screen.
        y -= 0.6f;
        if (Camera.main.aspect >= 2f)
        {
            y -= 0.2f;
        }
        clone.transform.SetParent(transform);
        var temp = 1f;
        // The close-up positions "j" and "jj" enlarge the figure 1.5 or 1.8 times and replace y
        // outright: -4.7 for names not starting with "fg", or af's "fgj_"/"fgjj_" entry for "fg"
        // names. The aspect adjustment above therefore doesn't apply to them.
        if (elm["pos"] == "j")
        {
            temp *= 1.5f;
            y = -4.7f;
            if (elm["storage"].Substring(0, 2) == "fg")
            {
                y = strtonumf(af["fgj_" + storage]);
            }
        }
        if (elm["pos"] == "jj")
        {
            temp *= 1.8f;
            y = -4.7f;
            if (elm["storage"].Substring(0, 2) == "fg")
            {
                y = strtonumf(af["fgjj_" + storage]);
            }
        }
        clone.transform.localScale = new Vector3(temp, temp, 1);
        // When sf "time" is "3", each object tagged with the base name gets the 0.75, 0.75, 0.8
        // tint, whether it draws through SpriteMeshInstance or SpriteRenderer.
        // FindGameObjectsWithTag throws if the tag isn't defined in the project, so every base
        // name reaching this point must exist as a tag.
        if (sf["time"] == "3")
        {
            var t1 = GameObject.FindGameObjectsWithTag(storage);
            foreach (var a in t1)
            {
                if (a && a.GetComponent<SpriteMeshInstance>())
                {
                    a.GetComponent<SpriteMeshInstance>().color = new Color(0.75f, 0.75f, 0.8f);
                }
                else if (a && a.GetComponent<SpriteRenderer>())
                {
                    a.GetComponent<SpriteRenderer>().color = new Color(0.75f, 0.75f, 0.8f);
                }
            }
        }
        Resources.UnloadUnusedAssets();
        var pos = elm["pos"];
        var x = 0f;
        // Only "l" and "r" take a horizontal offset from lx and rx; every other position,
        // including "j" and "jj", sits at x 0.
        if (pos == "l")
        {
            x = lx;
        }
        if (pos == "r")
        {
            x = rx;
        }
        clone.name = "fg_" + pos;
        // The face is set now so the figure shows it during the transition; the changeface call at
        // the end repeats it with the pose update and fade.
        changefaced(elm["pos"], elm["n"]);
        if (elm["page"] == "back")
        {
            // The showblack coroutine is started but not awaited; the figure is placed at z -1 one
            // frame later.
            StartCoroutine(showblack(string.Empty));
            yield return null;
            if (clone)
            {
                clone.transform.localPosition = new Vector3(x, y, -1);
            }
            yield return null;
        }
        else if (elm["move"] != "1")
        {
            // A tempbgbg means another fade is running on this background, so this one waits for
            // it to finish before copying bgbg.
            while (GameObject.Find("bg").transform.Find("tempbgbg"))
            {
                yield return null;
            }
            // The figure goes to z 2, between the original bgbg (left at z 0 by these methods) and
            // a doubled-size copy at z 3. Fading the original to alpha 0 over 0.8 s reveals the
            // figure in front of the copy.
            clone.transform.localPosition = new Vector3(x, y, 2);
            var from = GameObject.Find("bg").transform.Find("bgbg").gameObject;
            var clone2 = GameObject.Instantiate(from);
            clone2.transform.SetParent(GameObject.Find("bg").transform);
            clone2.transform.localPosition = new Vector3(0, 0, 3f);
            clone2.transform.localScale = new Vector3(2, 2, 1);
            clone2.name = "tempbgbg";
            var s1 = GameObject.Find("bg").transform.Find("bgbg").gameObject.GetComponent<SpriteRenderer>();
            var alpha = 1f;
            while (alpha > 0)
            {
                alpha -= Time.deltaTime / 0.8f;
                if (alpha < 0)
                {
                    alpha = 0;
                }
                s1.color = new Color(1, 1, 1, alpha);
                yield return null;
            }
            // After the fade the original is destroyed. One frame later the figure moves to z -1,
            // and the copy takes the bgbg name and z 0, restoring the layout the next fade
            // expects.
            GameObject.Destroy(GameObject.Find("bg").transform.Find("bgbg").gameObject);
            yield return null;
            clone.transform.localPosition = new Vector3(x, y, -1);
            clone2.transform.localPosition = new Vector3(0, 0, 0);
            clone2.name = "bgbg";
        }
        else if (elm["pos"] == "l")
        {
            // An existing centre figure is renamed fg_r and shifted right while the new figure
            // slides in from x -16 toward lx. fgstorage moves the "c" entry to "r" only after the
            // slide.
            GameObject clone2 = null;
            if (fgstorage.ContainsKey("c"))
            {
                clone2 = GameObject.Find("fg_c");
                clone2.name = "fg_r";
            }
            var time = 0.8f;
            var nx = lx + 16;
            if (clone)
            {
                clone.transform.localPosition = new Vector3(-16, y, -1);
                x = clone.transform.localPosition.x;
                float x2;
                // The step count and per-frame step both come from this frame's deltaTime. At 0.02
                // s with time 0.8 that is 40 steps of nx / 40, ending at -16 + nx = lx. The centre
                // figure moves by each frame's own deltaTime instead, for about rx in total.
                var tx = Time.deltaTime / time * nx;
                var tt = (int)(time / Time.deltaTime);
                for (var k = 0; k < tt; k++)
                {
                    if (clone)
                    {
                        var dx = clone.transform.localPosition.x + tx;
                        clone.transform.localPosition = new Vector3(dx, y, -1);
                        if (clone2 != null)
                        {
                            x2 = clone2.transform.localPosition.x + Time.deltaTime / time * rx;
                            clone2.transform.localPosition = new Vector3(x2, clone2.transform.localPosition.y, -1);
                        }
                        yield return null;
                    }
                }
            }
            if (clone2 != null)
            {
                fgstorage["r"] = fgstorage["c"];
                fgstorage.Remove("c");
            }
        }
        else
        {
            // Any other position with move "1" slides in from x 16. An existing centre figure is
            // renamed fg_l and moves left at rx per 0.8 s, and its entry moves to "l" after the
            // slide.
            GameObject clone2 = null;
            if (fgstorage.ContainsKey("c"))
            {
                clone2 = GameObject.Find("fg_c");
                clone2.name = "fg_l";
            }
            if (clone)
            {
                clone.transform.localPosition = new Vector3(16, y, -1);
                var time = 0.8f;
                var nx = rx - 16;
                float x2;
                x = clone.transform.localPosition.x;
                // The loop runs while x is above 16 + nx, which is rx, and the last step can pass
                // rx a little. With rx at 5 and 60 fps, each step is about -0.23.
                while (clone && clone.transform.localPosition.x > x + nx)
                {
                    var dx = clone.transform.localPosition.x + Time.deltaTime / time * nx;
                    clone.transform.localPosition = new Vector3(dx, y, -1);
                    if (clone2 != null)
                    {
                        x2 = clone2.transform.localPosition.x + Time.deltaTime / time * -rx;
                        clone2.transform.localPosition = new Vector3(x2, clone2.transform.localPosition.y, -1);
                    }
                    yield return null;
                }
            }
            if (clone2 != null)
            {
                fgstorage["l"] = fgstorage["c"];
                fgstorage.Remove("c");
            }
        }
        // creatdone is cleared before changeface starts with inm true, and clearface sets it again
        // once the new face is in place; this loop holds back the callback until then.
        creatdone = false;
        StartCoroutine(changeface(elm["pos"], elm["n"], true));
        while (!creatdone)
        {
            yield return null;
        }
        if (temp1 != string.Empty)
        {
            if (temp1 == "readscript")
            {
                readscript(nn);
            }
            else
            {
                SendMessage(temp1);
            }
        }
    }
    /// <summary>
    /// Removes the figure at elm "pos", or every figure when pos is "a", then runs the callback.
    /// Nothing is removed when no "bg" object exists. With "move" other than "1" the figures vanish
    /// under a fading copy of bgbg; with "1" a side figure slides off screen and the remaining side
    /// figure moves to the centre.
    /// </summary>
    IEnumerator disfg(Dictionary<string, string> elm, string func = "")
    {
        mylog("disfg");
        int nn = 0;if (func == "readscript") { nn = scriptnum; }
        if (GameObject.Find("bg"))
        {
            if (elm["move"] != "1")
            {
                // bgbg is pushed back to z 3 and the leaving figures to z 2, so the copy created
                // at z 0 covers them as it fades in, while remaining figures at z -1 stay visible.
                var temp2 = GameObject.Find("bg").transform.Find("bgbg").localPosition;
                GameObject.Find("bg").transform.Find("bgbg").localPosition = new Vector3(temp2.x, temp2.y, 3);
                // With "a", fgstorage is emptied and all four slots c, l, r and j are handled. Any
                // other pos is handled only when its fg_ object exists, and only then is its entry
                // removed.
                if (elm["pos"] == "a")
                {
                    fgstorage.Clear();
                    if (GameObject.Find("fg_c"))
                    {
                        temp2 = GameObject.Find("fg_c").transform.localPosition;
                        GameObject.Find("fg_c").transform.localPosition = new Vector3(temp2.x, temp2.y, 2);
                    }
                    if (GameObject.Find("fg_l"))
                    {
                        var trans = GameObject.Find("fg_l").transform;
                        trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 2);
                    }
                    if (GameObject.Find("fg_r"))
                    {
                        temp2 = GameObject.Find("fg_r").transform.localPosition;
                        GameObject.Find("fg_r").transform.localPosition = new Vector3(temp2.x, temp2.y, 2);
                    }
                    if (GameObject.Find("fg_j"))
                    {
                        temp2 = GameObject.Find("fg_j").transform.localPosition;
                        GameObject.Find("fg_j").transform.localPosition = new Vector3(temp2.x, temp2.y, 2);
                    }
                }
                else if (GameObject.Find("fg_" + elm["pos"]))
                {
                    fgstorage.Remove(elm["pos"]);
                    temp2 = GameObject.Find("fg_" + elm["pos"]).transform.localPosition;
                    GameObject.Find("fg_" + elm["pos"]).transform.localPosition = new Vector3(temp2.x, temp2.y, 2);
                }
                // Waits for any running fade on this background before copying bgbg, as showfg
                // does.
                while (GameObject.Find("bg").transform.Find("tempbgbg"))
                {
                    yield return null;
                }
                var t1 = GameObject.Instantiate(GameObject.Find("bg").transform.Find("bgbg").gameObject);
                t1.transform.SetParent(GameObject.Find("bg").transform);
                t1.transform.localPosition = new Vector3(0, 0, 0);
                t1.transform.localScale = new Vector3(2, 2, 1);
                t1.name = "tempbgbg";
                var sr1 = t1.GetComponent<SpriteRenderer>();
                sr1.color = new Color(1, 1, 1, 0);
                var alpha = 0f;
                // Alpha rises by deltaTime / 0.8 per frame to 1, so the copy fully covers the
                // leaving figures after about 0.8 s.
                while (alpha < 1)
                {
                    alpha += Time.deltaTime / 0.8f;
                    if (alpha > 1)
                    {
                        alpha = 1;
                    }
                    sr1.color = new Color(1, 1, 1, alpha);
                    yield return null;
                }
                // The figures and the old bgbg are destroyed once the copy is opaque. One frame
                // later, when they are gone, the copy takes over the bgbg name at z 0.
                if (elm["pos"] == "a")
                {
                    if (GameObject.Find("fg_c"))
                    {
                        GameObject.Destroy(GameObject.Find("fg_c"));
                    }
                    if (GameObject.Find("fg_l"))
                    {
                        GameObject.Destroy(GameObject.Find("fg_l"));
                    }
                    if (GameObject.Find("fg_r"))
                    {
                        GameObject.Destroy(GameObject.Find("fg_r"));
                    }
                    if (GameObject.Find("fg_j"))
                    {
                        GameObject.Destroy(GameObject.Find("fg_j"));
                    }
                }
                else if (GameObject.Find("fg_" + elm["pos"]))
                {
                    GameObject.Destroy(GameObject.Find("fg_" + elm["pos"]));
                }
                GameObject.Destroy(GameObject.Find("bg").transform.Find("bgbg").gameObject);
                yield return null;
                t1.name = "bgbg";
                t1.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                // For "l", fg_l slides left from its x by nx = rx - 16 over 0.5 s; with rx at 5 it
                // travels about 11. A figure at "r" is renamed fg_c and shifted by about lx over
                // the same time, and its fgstorage entry follows only after the slide.
                fgstorage.Remove(elm["pos"]);
                if (elm["pos"] == "l")
                {
                    GameObject clone2 = null;
                    if (fgstorage.ContainsKey("r"))
                    {
                        clone2 = GameObject.Find("fg_r");
                        clone2.name = "fg_c";
                    }
                    var time = 0.5f;
                    var nx = rx - 16;
                    var clone = GameObject.Find("fg_l");
                    if (clone)
                    {
                        var y = clone.transform.localPosition.y;
                        var x = clone.transform.localPosition.x;
                        while (clone && clone.transform.localPosition.x > x + nx)
                        {
                            var dx = clone.transform.localPosition.x + Time.deltaTime / time * nx;
                            clone.transform.localPosition = new Vector3(dx, y, -1);
                            if (clone2 != null)
                            {
                                dx = clone2.transform.localPosition.x + Time.deltaTime / time * lx;
                                clone2.transform.localPosition = new Vector3(dx, clone2.transform.localPosition.y, -1);
                            }
                            yield return null;
                        }
                        if (clone2 != null)
                        {
                            fgstorage["c"] = fgstorage["r"];
                            fgstorage.Remove("r");
                        }
                    }
                }
                else
                {
                    // Any other pos slides the fg_r figure right by 16 - rx over 0.5 s. A figure
                    // at "l" is renamed fg_c and shifted by about rx in that time.
                    GameObject clone2 = null;
                    if (fgstorage.ContainsKey("l"))
                    {
                        clone2 = GameObject.Find("fg_l");
                        clone2.name = "fg_c";
                    }
                    var time = 0.5f;
                    var nx = 16 - rx;
                    var clone = GameObject.Find("fg_r");
                    if (clone)
                    {
                        var x = clone.transform.localPosition.x;
                        var y = clone.transform.localPosition.y;
                        while (clone && clone.transform.localPosition.x < x + nx)
                        {
                            float dx = clone.transform.localPosition.x + Time.deltaTime / time * nx;
                            clone.transform.localPosition = new Vector3(dx, y, -1);
                            if (clone2 != null)
                            {
                                dx = clone2.transform.localPosition.x + Time.deltaTime / time * rx;
                                clone2.transform.localPosition = new Vector3(dx, clone2.transform.localPosition.y, -1);
                            }
                            yield return null;
                        }
                        if (clone2 != null)
                        {
                            fgstorage["c"] = fgstorage["l"];
                            fgstorage.Remove("l");
                        }
                    }
                }
                // The slid-off figure is destroyed by its slot name "fg_<pos>"; a figure renamed
                // to fg_c is not matched.
                GameObject.Destroy(GameObject.Find("fg_" + elm["pos"]));
            }
        }
        // The callback also runs when no "bg" exists, so the script continues either way.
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
}
