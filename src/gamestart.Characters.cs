/*
 * Builds and tints the character art used in scenes, and fades the colour of characters already on
 * screen. creatcha assembles a character away from the scene content from prefab parts, tinted
 * material copies and expression lists. It renders that character through cameras into
 * RenderTextures and caches the results as sprites in faceimg under data+"body", "cloth", "hair"
 * and "face"+n. getcha and getchas later read those sprites back to build a posed figure or a flat
 * sprite. fgFadeWhite and fgFadeBlack step the colour of the objects with one tag frame by frame,
 * and use tf["fw"+tag] and tf["fb"+tag] as running flags so each fade gives way to the opposite
 * one. The coroutines that take func end by calling readscript with the script position saved at
 * their start, or by sending func as a message.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Newtonsoft.Json;

public partial class gamestart : MonoBehaviour
{
    /// <summary>
    /// Collects the objects a fade should recolour for one figure: the figure itself and, for
    /// meshes whose name does not start with "fg_", its facetest child plus whichever of the four
    /// hair children exist. A null figure gives null.
    /// </summary>
    private List<GameObject> getfgm(GameObject temp)
    {
        if (temp == null) return null;
        List<GameObject> gmlist=new List<GameObject>();
        gmlist.Add(temp);
        // Meshes named "fg_..." are treated as single-piece figures with no separate face or hair
        // children.
        if (temp.GetComponent<Anima2D.SpriteMeshInstance>().spriteMesh.name.Substring(0, 3) != "fg_")
        {
            Transform trans=temp.transform.Find("body/chest/neck/facetest");
            gmlist.Add(trans.gameObject);
            // Find returns null for a missing child, which tests false, so absent hair pieces are
            // skipped rather than added; mm_hair itself must exist, since only its children are
            // tested.
            if (trans.transform.Find("mm_hair").Find("mm_hairf_h"))
                gmlist.Add(trans.transform.Find("mm_hair").Find("mm_hairf_h").gameObject);
            if (trans.transform.Find("mm_hair").Find("mm_hairb_h"))
                gmlist.Add(trans.transform.Find("mm_hair").Find("mm_hairb_h").gameObject);
            if (trans.transform.Find("mm_hair").Find("mm_hairf_a"))
                gmlist.Add(trans.transform.Find("mm_hair").Find("mm_hairf_a").gameObject);
            if (trans.transform.Find("mm_hair").Find("mm_hairb_a"))
                gmlist.Add(trans.transform.Find("mm_hair").Find("mm_hairb_a").gameObject);
        }
        return gmlist;
    }
    private IEnumerator fgFadeWhite(string tag,float time,string func)
    {
        mylog("fgfadewhite");
        // nn keeps scriptnum as it is now, before any yield, so readscript resumes from the
        // position that started the fade even if scriptnum changes while it runs.
        int nn = 0;
        if (func == "readscript") nn = scriptnum;

        // If a white fade is already running on this tag, this call skips the fade entirely but
        // still runs func at the end.
        if (tf["fw" + tag] != "1")
        {
            var g1 = GameObject.FindGameObjectsWithTag(tag);
            if (g1.Length>0)
            {
                // Raised before the first yield so that a black fade on the same tag sees it and
                // breaks out of its loop.
                tf["fw"+tag] = "1";
                float maxr = 1f, maxg = 1f, maxb = 1f;
                // With sf["time"] at "3" the target is the dimmer, slightly blue (0.75, 0.75, 0.8)
                // instead of full white.
                if (sf["time"] == "3")
                {
                    maxr = 0.75f;
                    maxg = 0.75f;
                    maxb = 0.8f;
                }
                // Step added per frame; for example, starting from the black-fade target of 0.5,
                // red reaches 1.0 after about ten frames.
                float divtime = 0.05f;
                float divr = -1f, divg = -1f, divb = -1f;
                if (g1[0] && g1[0].GetComponent<Anima2D.SpriteMeshInstance>())
                {
                    divr = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.r;
                }
                else if (g1[0] && g1[0].GetComponent<SpriteRenderer>())
                {
                    divr = g1[0].GetComponent<SpriteRenderer>().color.r;
                }
                // Only red is tested; green and blue move by the same step in the same frames.
                while (divr < maxr)
                {
                    // Re-queried every frame, so objects that gain or lose the tag during the fade
                    // are included or dropped.
                    g1 = GameObject.FindGameObjectsWithTag(tag);
                    if (g1[0] && g1[0].GetComponent<Anima2D.SpriteMeshInstance>())
                    {
                        // The new values come from the first object only, so every tagged object
                        // is driven to that object's colour rather than stepping from its own.
                        divr = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.r + divtime;
                        divg = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.g + divtime;
                        divb = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.b + divtime;
                    }
                    else if (g1[0] && g1[0].GetComponent<SpriteRenderer>())
                    {
                        divr = g1[0].GetComponent<SpriteRenderer>().color.r + divtime;
                        divg = g1[0].GetComponent<SpriteRenderer>().color.g + divtime;
                        divb = g1[0].GetComponent<SpriteRenderer>().color.b + divtime;
                    }
                    // A black fade that started on this tag takes over: the loop exits and the
                    // final snap below is skipped.
                    if (tf["fb" + tag] == "1") break;
                    foreach (var g in g1) { 
                        if (g && g.GetComponent<Anima2D.SpriteMeshInstance>())
                    {
                        var c = g.GetComponent<Anima2D.SpriteMeshInstance>().color;
                        // Each object keeps its own alpha; only RGB is replaced.
                        g.GetComponent<Anima2D.SpriteMeshInstance>().color = new Color(divr, divg, divb, c.a);
                    }
                    else if (g && g.GetComponent<SpriteRenderer>())
                    {
                        var c = g.GetComponent<SpriteRenderer>().color;
                        g.GetComponent<SpriteRenderer>().color = new Color(divr, divg, divb, c.a);
                    }
                    }
                    yield return null;
                }
                // Snaps to the exact target because the last step can pass it; for example, from
                // 0.72 toward 0.75 the next step lands at 0.77.
                if (tf["fb" + tag] != "1")
                {
                    foreach (var g in g1) {
                        if (g && g.GetComponent<Anima2D.SpriteMeshInstance>())
                        {
                            g.GetComponent<Anima2D.SpriteMeshInstance>().color = new Color(maxr, maxg, maxb, g.GetComponent<Anima2D.SpriteMeshInstance>().color.a);
                        }
                        else if (g && g.GetComponent<SpriteRenderer>())
                        {
                            g.GetComponent<SpriteRenderer>().color = new Color(maxr, maxg, maxb, g.GetComponent<SpriteRenderer>().color.a);
                        }
                    }
                }
            }
            // Cleared only by the call that ran the fade, so a skipped second call leaves the
            // running fade's flag set.
            tf["fw" + tag] = "0";//fadewhite结束
        }
        // An empty func means no follow-up; "readscript" is called directly with the saved
        // position, and any other name goes through SendMessage.
        if (func != string.Empty)
        {
            if (func == "readscript")
                readscript(nn);
            else SendMessage(func);
        }
    }
    /// <summary>
    /// Mirror of fgFadeWhite that darkens toward 0.5 grey (0.25, 0.25, 0.3 when sf["time"] is "3")
    /// by subtracting 0.05 per frame, with the roles of the two flags swapped.
    /// </summary>
    private IEnumerator fgFadeBlack(string tag, float time, string func)
    {
        mylog("fgfadeblack_"+tag);
        int nn = 0;
        if (func == "readscript") nn = scriptnum;
        
        if (tf["fb"+tag] != "1")
        {
            var g1 = GameObject.FindGameObjectsWithTag(tag);
            if(g1.Length>0)
            {
                // Raised before the first yield so that a white fade on the same tag breaks out.
                tf["fb"+tag] = "1";
                float maxr = 0.5f, maxg = 0.5f, maxb = 0.5f;
                if (sf["time"] == "3")
                {
                    maxr = 0.25f;
                    maxg = 0.25f;
                    maxb = 0.3f;
                }
                float divtime = 0.05f;
                float divr = -1f, divg = -1f, divb = -1f;
                if (g1[0] && g1[0].GetComponent<Anima2D.SpriteMeshInstance>())
                {
                    divr = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.r;
                }
                else if (g1[0] && g1[0].GetComponent<SpriteRenderer>())
                {
                    divr = g1[0].GetComponent<SpriteRenderer>().color.r;
                }
                // For example, from full white 1.0 the red reaches 0.5 after about ten frames.
                while (divr > maxr)
                {
                    g1 = GameObject.FindGameObjectsWithTag(tag);
                    if (g1[0] && g1[0].GetComponent<Anima2D.SpriteMeshInstance>())
                    {
                        divr = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.r - divtime;
                        divg = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.g - divtime;
                        divb = g1[0].GetComponent<Anima2D.SpriteMeshInstance>().color.b - divtime;
                    }
                    else if (g1[0] && g1[0].GetComponent<SpriteRenderer>())
                    {
                        divr = g1[0].GetComponent<SpriteRenderer>().color.r - divtime;
                        divg = g1[0].GetComponent<SpriteRenderer>().color.g - divtime;
                        divb = g1[0].GetComponent<SpriteRenderer>().color.b - divtime;
                    }
                    // Gives way to a white fade started on this tag; the snap to the target below
                    // is then skipped as well.
                    if (tf["fw" + tag] == "1") break;
                    foreach (var g in g1) { 
                    if (g && g.GetComponent<Anima2D.SpriteMeshInstance>())
                    {
                        var c = g.GetComponent<Anima2D.SpriteMeshInstance>().color;
                        g.GetComponent<Anima2D.SpriteMeshInstance>().color = new Color(divr, divg, divb, c.a);
                    }
                    else if (g && g.GetComponent<SpriteRenderer>())
                    {
                        var c = g.GetComponent<SpriteRenderer>().color;
                        g.GetComponent<SpriteRenderer>().color = new Color(divr, divg, divb, c.a);
                    }
                    }
                    yield return null;
                }
                // The snap happens only if no white fade has taken over, so the fade started last
                // decides the final colour.
                if (tf["fw"+tag] != "1")
                {
                    foreach (var g in g1) {
                        if (g && g.GetComponent<Anima2D.SpriteMeshInstance>())
                        {
                            g.GetComponent<Anima2D.SpriteMeshInstance>().color = new Color(maxr, maxg, maxb, g.GetComponent<Anima2D.SpriteMeshInstance>().color.a);
                        }
                        else if (g && g.GetComponent<SpriteRenderer>())
                        {
                            g.GetComponent<SpriteRenderer>().color = new Color(maxr, maxg, maxb, g.GetComponent<SpriteRenderer>().color.a);
                        }
                    }
                }
            }
            // As with the white flag, it is cleared only by the call that actually ran the fade.
            tf["fb"+tag] = "0";//fadeblack结束
        }
        if (func != string.Empty)
        {
            if (func == "readscript")
                readscript(nn);
            else SendMessage(func);
        }
    }
    /// <summary>
    /// Returns a character's flat sprite. Data longer than two characters that starts with "fg"
    /// loads "fg/&lt;data&gt;_s", and a character flagged _is1pic loads its _pic resource. Any
    /// other character uses the body sprite that creatcha rendered into faceimg, so creatcha must
    /// have finished for that key first.
    /// </summary>
    private Sprite getchas(string data)
    {
        if (data.Length > 2 && data.Substring(0, 2) == "fg")
         {
            return (Sprite)myload("fg/" + data + "_s", typeof(Sprite));
        }
        if (sf[data + "_is1pic"] == "1")
        {
            return (Sprite)myload("fg/" + sf[data + "_pic"] + "_s", typeof(Sprite));
        }
        else
        {
            return faceimg[data + "body"];
        }
    }
    /// <summary>
    /// Builds a posable figure from the fg1_pose prefab using the cloth, face0 and hair sprites
    /// that creatcha stores for "cha" data; those faceimg keys must be filled before this runs.
    /// </summary>
    private GameObject getcha(string data)
    {
        GameObject temp = (GameObject)Instantiate(myload("body/fg1_pose", typeof(GameObject)));
        // Vertical offset per character comes from sf[data+"_height"]; z is fixed at 1.
        float height = strtonumf(sf[data + "_height"]);
        temp.transform.localPosition = new Vector3(0f, height, 1f);
        temp.transform.localRotation = new Quaternion(0, 0, 0, 0);
        temp.name = "body";

        // Sets the sprite of the SpriteMesh this instance uses, so the rendered cloth image is
        // shown on the pose's mesh.
        temp.GetComponent<Anima2D.SpriteMeshInstance>().spriteMesh.sprite = faceimg[data + "cloth"];
        temp.transform.Find("spine0/spine1/spine2/neck/face/faceimg").gameObject.GetComponent<SpriteRenderer>().sprite = faceimg[data + "face0"];

        // The hair prefab is chosen by the _hair value, e.g. "3" loads body/fg1_h3, and it is
        // parented under the face so it follows the head.
        GameObject temp1 = (GameObject)Instantiate(myload("body/fg1_h"+sf[data + "_hair"], typeof(GameObject)));
        temp1.transform.SetParent(temp.transform.Find("spine0/spine1/spine2/neck/face"));
        temp1.transform.localPosition = new Vector3(0f, 0f, 0f);
        temp1.transform.localRotation = new Quaternion(0, 0, 0, 0);
        temp1.name = "hair";
        // The front-hair SpriteMesh is loaded by name ("_temp") rather than taken from temp1, and
        // it receives the rendered hair sprite.
        var mm = (Anima2D.SpriteMesh)myload("body/fg1_hf" + sf[data + "_hair"] + "_temp", typeof(Anima2D.SpriteMesh));
        mm.sprite = faceimg[data + "hair"];
        // Style "2" is skipped here, so its back hair is neither looked up nor tinted.
        if (sf[data + "_hair"]!= "2")
        {
            var mmm = (Material)myload("body/bodysprite", typeof(Material));
            // A copy is tinted so that the loaded bodysprite material keeps its own values.
            var newmmm = Instantiate<Material>(mmm);
            newmmm.SetFloat("_Val", strtonumf(sf[data + "_hval"]));
            newmmm.SetFloat("_Sat", strtonumf(sf[data + "_hsat"]));
            newmmm.SetFloat("_Hue", strtonumf(sf[data + "_hhue"]));
            temp1.transform.Find("fg1_hb"+sf[data + "_hair"]+"_1").gameObject.GetComponent<Anima2D.SpriteMeshInstance>().sharedMaterial = newmmm;
        }
        // Clamped to 0.98–1.03, e.g. "1.1" becomes 1.03 and "0.9" becomes 0.98; only y is scaled.
        float faceh = strtonumf(sf[data + "_fw"]);//修改了脸的高度
        if (faceh < 0.98f) faceh = 0.98f;
        if (faceh > 1.03f) faceh = 1.03f;
        temp.transform.Find("spine0/spine1/spine2/neck/face").transform.localScale = new Vector3(1f, faceh, 1f);

        // Frees loaded assets that nothing references any longer.
        Resources.UnloadUnusedAssets();
        return temp;
    }
    private IEnumerator creatcha(string data="")
    {
        mylog("creatcha_" + data);
        // One-picture characters use a ready-made sprite (see getchas), so nothing is rendered and
        // creatdone is set at once.
        if(sf[data+"_is1pic"]=="1")
        {
            creatdone = true;
        }
        else
        {
            showwaiticon();
            // This loaded material is changed in place with the _bval and _bsat values and a hue
            // of 0; every per-part material below is a copy of it.
            var mm = (Material)myload("body/bodysprite", typeof(Material));
            mm.SetFloat("_Val", strtonumf(sf[data + "_bval"]));
            mm.SetFloat("_Sat", strtonumf(sf[data + "_bsat"]));
            mm.SetFloat("_Hue", 0f);
            // Number of tintable cloth layers; with zero, the prefab's own layer sprites stay.
            int clothlayernum = strtonum(sf[data + "_clothlayernum"]);

            mylog(sf[data + "_cloth"]);
            var clonebody = (GameObject)Instantiate(myload("body/fg1_c" + sf[data + "_cloth"], typeof(GameObject)));
            // Parked at (-100, -100, 100), away from the scene content, while its own cameras
            // render it.
            clonebody.transform.localPosition = new Vector3(-100f, -100f, 100f);
            clonebody.name = "bodyimg";
            clonebody.GetComponent<SpriteRenderer>().material = mm;
            // Layer n is child number n+1 but reads sf keys with index n. For example, with cloth
            // "4", n 0 and _clothpat0 "2", body/fg1_c4_1_2 goes on child fg1_c4_1_1, tinted by
            // _clothval0, _clothsat0 and _clothhue0.
            for (int n = 0; n < clothlayernum; n++)
            {
                int nn = n + 1;
                SpriteRenderer c1 = clonebody.transform.Find("fg1_c" + sf[data + "_cloth"] + "_" + nn + "_1").GetComponent<SpriteRenderer>();
                string cc1 = "fg1_c" + sf[data + "_cloth"] + "_" + nn + "_" + sf[data + "_clothpat" + n];
                c1.sprite = (Sprite)myload("body/" + cc1, typeof(Sprite));
                // Each layer gets its own material copy so that the tints don't overwrite one
                // another.
                var newmm = Instantiate<Material>(mm);
                newmm.SetFloat("_Val", strtonumf(sf[data + "_clothval" + n]));
                newmm.SetFloat("_Sat", strtonumf(sf[data + "_clothsat" + n]));
                newmm.SetFloat("_Hue", strtonumf(sf[data + "_clothhue" + n]));
                c1.material = newmm;
            }
            var cloneface = (GameObject)Instantiate(myload("body/fg1_faceimg", typeof(GameObject)));
            cloneface.transform.SetParent(clonebody.transform);
            // Fixed offset that seats the face on the body prefab.
            cloneface.transform.localPosition = new Vector3(-0.4649878f, 5.225187f, -0.2f);
            cloneface.name = "faceimg";
            cloneface.GetComponent<SpriteRenderer>().material = mm;
            // Expression tables are JSON integer arrays in af, chosen by the _chara value. Entry n
            // of the _b, _e, _m and _s lists together make expression n, so those lists must be at
            // least as long as the _b list.
            List<int> bl = JsonConvert.DeserializeObject<List<int>>(af["face_chara"+ sf[data + "_chara"] +"_b"]);
            List<int> el = JsonConvert.DeserializeObject<List<int>>(af["face_chara" + sf[data + "_chara"] + "_e"]);
            List<int> ml = JsonConvert.DeserializeObject<List<int>>(af["face_chara" + sf[data + "_chara"] + "_m"]);
            List<int> sl = JsonConvert.DeserializeObject<List<int>>(af["face_chara" + sf[data + "_chara"] + "_s"]);
            List<int> ml1 = JsonConvert.DeserializeObject<List<int>>(af["face_chara" + sf[data + "_chara"] + "_m1"]);
            int moubn = strtonum(sf[data + "_mou"]);
            // _mou indexes the _m1 list from 1, and every 1 in the _m list becomes that value;
            // e.g. _mou "2" with _m1 [3,5] gives mtn 5, turning _m [1,4,1] into [5,4,5].
            int mtn = ml1[moubn-1];
            for(int n=0;n<ml.Count;n++)
            {
                if (ml[n] == 1) ml[n] = mtn;
            }
            // One pass per expression: the face parts are swapped and then rendered; the first
            // pass also renders the body, cloth and hair.
            for (int n = 0; n < bl.Count; n++)
            {
                SpriteRenderer s = cloneface.transform.Find("m").GetComponent<SpriteRenderer>();
                s.sprite = (Sprite)myload("body/fg1_m"+sf[data + "_mou"] + ml[n], typeof(Sprite));
                s.material = mm;

                s= cloneface.transform.Find("b").GetComponent<SpriteRenderer>();
                s.sprite = (Sprite)myload("body/fg1_b" + sf[data + "_bow"] + bl[n], typeof(Sprite));
                s.material = mm;

                s= cloneface.transform.Find("shy").GetComponent<SpriteRenderer>();
                // A 0 in the _s list hides the shy overlay for this expression.
                if (sl[n] == 0)
                    s.sprite = null;
                else
                    s.sprite = (Sprite)myload("body/fg1_shy", typeof(Sprite));

                s = cloneface.transform.Find("e1").GetComponent<SpriteRenderer>();
                // Eye codes at or below 2, and code 5, use four eye layers, the second with its
                // own hue from _ec; other codes use only the first layer and clear the rest.
                if (el[n] <= 2||el[n]==5)
                {
                    s.sprite = (Sprite)myload("body/fg1_e"+sf[data + "_eye"]+"_"+ el[n] + "_1", typeof(Sprite));
                    s.material = mm;

                    s = cloneface.transform.Find("e2").GetComponent<SpriteRenderer>();
                    s.sprite = (Sprite)myload("body/fg1_e" + sf[data + "_eye"]+ "_"+el[n] + "_2", typeof(Sprite));
                    // Val and Sat are fixed at 1, so only the hue of this layer shifts.
                    var newmm = Instantiate<Material>(mm);
                    newmm.SetFloat("_Val", 1f);
                    newmm.SetFloat("_Sat", 1f);
                    newmm.SetFloat("_Hue", strtonumf(sf[data + "_ec"]));
                    s.material = newmm;

                    s = cloneface.transform.Find("e3").GetComponent<SpriteRenderer>();
                    // e3 keeps whatever material it already had; only its sprite changes.
                    s.sprite = (Sprite)myload("body/fg1_e" + sf[data + "_eye"]+ "_"+el[n] + "_3", typeof(Sprite));

                    s = cloneface.transform.Find("e4").GetComponent<SpriteRenderer>();
                    s.sprite = (Sprite)myload("body/fg1_e" + sf[data + "_eye"]+ "_"+el[n] + "_4", typeof(Sprite));
                    s.material = mm;
                }
                else
                {
                    s = cloneface.transform.Find("e1").GetComponent<SpriteRenderer>();
                    s.sprite = (Sprite)myload("body/fg1_e" + sf[data + "_eye"]+ "_"+el[n] + "_1", typeof(Sprite));
                    s.material = mm;

                    s = cloneface.transform.Find("e2").GetComponent<SpriteRenderer>();
                    s.sprite = null;

                    s = cloneface.transform.Find("e3").GetComponent<SpriteRenderer>();
                    s.sprite = null;

                    s = cloneface.transform.Find("e4").GetComponent<SpriteRenderer>();
                    s.sprite = null;
                }
                // Waits one frame so the new sprites are in place before any camera renders them.
                yield return null;
                // Nothing in this block depends on n, so the hair, face scale and body, cloth and
                // hair renders happen only on the first pass.
                if (n == 0)
                {
                    var newmm = Instantiate<Material>(mm);
                    newmm.SetFloat("_Val", strtonumf(sf[data + "_hval"]));
                    newmm.SetFloat("_Sat", strtonumf(sf[data + "_hsat"]));
                    newmm.SetFloat("_Hue", strtonumf(sf[data + "_hhue"]));

                    var clonehair = (GameObject)Instantiate(myload("body/fg1_h" + sf[data + "_hair"] + "img", typeof(GameObject)));
                    clonehair.transform.SetParent(cloneface.transform);
                    clonehair.transform.localPosition = new Vector3(0f, 0f, 0f);
                    clonehair.name = "hairimg";
                    string tname = "2";
                    // Styles 7 and 9 name their front-hair child with _1; the others use _2.
                    if (sf[data + "_hair"] == "7" || sf[data + "_hair"] == "9") tname = "1";
                    s = clonehair.transform.Find("fg1_hf"+ sf[data + "_hair"] + "_"+tname).GetComponent<SpriteRenderer>();
                    s.material = newmm;
                    if (sf[data + "_hair"] != "2")
                    {
                        s = clonehair.transform.Find("fg1_hb" + sf[data + "_hair"] + "_1").GetComponent<SpriteRenderer>();
                        s.material = newmm;
                    }
                    float faceh = strtonumf(sf[data + "_fw"]);//修改了脸的高度
                    if (faceh < 0.98f) faceh = 0.98f;
                    if (faceh > 1.03f) faceh = 1.03f;
                    // Same clamp as in getcha, so the body sprite is rendered at the character's
                    // face height.
                    cloneface.transform.localScale = new Vector3(1f, faceh, 1f);
                    yield return null;
                    // The camera's previous targetTexture is saved and put back after the render,
                    // so the camera is left as it was.
                    Camera c1 = cloneface.transform.Find("bodycamera").gameObject.GetComponent<Camera>();
                    RenderTexture tr = c1.targetTexture;
                    RenderTexture bodyrt0 = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
                    c1.targetTexture = bodyrt0;
                    c1.Render();
                    // The if covers only the null assignment; the Sprite.Create below runs every
                    // time.
                    if(faceimg.ContainsKey(data + "body")&&faceimg[data + "body"]!=null)
                        faceimg[data + "body"] = null;
                        // getTexture2d copies the render into a new Texture2D; the sprite uses 100
                        // pixels per unit and a centred pivot.
                        faceimg[data + "body"] = Sprite.Create(getTexture2d(bodyrt0, "/fg1_body_temp.png"), 
                        new Rect(0, 0, bodyrt0.width, bodyrt0.height), new Vector2(0.5f, 0.5f), 100);
                    // One frame passes before the target is restored and the RenderTexture
                    // released.
                    yield return null;
                    c1.targetTexture = tr;
                    bodyrt0.Release();
                    // Only data longer than three characters that starts with "cha" also gets the
                    // cloth, hair and face sprites that getcha uses.
                    if (data.Length > 3 && data.Substring(0, 3) == "cha")
                    {
                        // The scale is reset to 1 for the cloth, hair and face renders; getcha
                        // applies the clamped face height to its own face transform.
                        cloneface.transform.localScale = new Vector3(1f, 1f, 1f);
                        yield return null;
                        c1 = clonebody.transform.Find("creatcamera").gameObject.GetComponent<Camera>();
                        tr = c1.targetTexture;
                        RenderTexture bodyrt = new RenderTexture(1300, 1024, 24, RenderTextureFormat.ARGB32);
                        c1.targetTexture = bodyrt;
                        c1.Render();
                        // The old sprite is destroyed before it is replaced.
                        if (faceimg.ContainsKey(data + "cloth")&&faceimg[data + "cloth"] != null)
                        {
                            Destroy(faceimg[data + "cloth"]);
                            faceimg[data + "cloth"] = null;
                        }
                        faceimg[data + "cloth"] = Sprite.Create(getTexture2d(bodyrt, "/fg1_hf8_temp.png"),
                        new Rect(0, 0, bodyrt.width, bodyrt.height), new Vector2(0.5f, 0.5f), 100);
                        yield return null;
                        c1.targetTexture = tr;
                        bodyrt.Release();
                        // The hair is rendered through the camera inside the hair prefab, at 1024
                        // by 1024.
                        c1 = clonehair.transform.Find("haircamera").gameObject.GetComponent<Camera>();
                        tr = c1.targetTexture;
                        RenderTexture hairrt = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
                        c1.targetTexture = hairrt;
                        c1.Render();
                        if (faceimg.ContainsKey(data + "hair") && faceimg[data + "hair"] != null)
                        {
                            Destroy(faceimg[data + "hair"]);
                            faceimg[data + "hair"] = null;
                        }
                        faceimg[data + "hair"] = Sprite.Create(getTexture2d(hairrt, "/fg1_hf8_temp.png"),
                        new Rect(0, 0, hairrt.width, hairrt.height), new Vector2(0.5f, 0.5f), 100);
                        yield return null;
                        c1.targetTexture = tr;
                        hairrt.Release();
                    }

                    Destroy(clonehair);
                    Resources.UnloadUnusedAssets();
                }
                // Each expression gets its own 299 by 368 sprite under data+"face"+n, e.g. face0
                // for the first, which getcha puts on the pose.
                if (data.Length > 3 && data.Substring(0, 3) == "cha")
                {
                    Camera c1 = cloneface.transform.Find("facecamera").gameObject.GetComponent<Camera>();
                    RenderTexture tr = c1.targetTexture;
                    RenderTexture facert = new RenderTexture(299, 368, 24, RenderTextureFormat.ARGB32);
                    c1.targetTexture = facert;
                    c1.Render();
                    if (faceimg.ContainsKey(data + "face" + n) && faceimg[data + "face" + n] != null)
                    {
                        Destroy(faceimg[data + "face" + n]);
                        faceimg[data + "face" + n] = null;
                    }
                    faceimg[data + "face" + n] = Sprite.Create(getTexture2d(facert, "/fg1_hf8_temp.png"),
                    new Rect(0, 0, facert.width, facert.height), new Vector2(0.5f, 0.5f), 100);
                    yield return null;
                    c1.targetTexture = tr;
                    facert.Release();
                }
            }
            // The clones are discarded; only the sprites stored in faceimg remain.
            Destroy(cloneface);
            Destroy(clonebody);
            Resources.UnloadUnusedAssets();
            // Marks completion; the one-picture branch sets it too.
            creatdone = true;
            diswaiticon();
        }

    }
    /// <summary>
    /// Copies a RenderTexture's pixels into a new readable Texture2D of the same size and returns
    /// it; a null input gives null.
    /// </summary>
    public Texture2D getTexture2d(RenderTexture renderT, string path = "/a1.png")
    {
        if (renderT == null) return null;
        int width = renderT.width;
        int height = renderT.height;
        Texture2D texture2d = new Texture2D(width, height, TextureFormat.ARGB32, false);
        RenderTexture oldActive = RenderTexture.active;
        // ReadPixels reads from the active RenderTexture, so renderT is made active for the copy
        // and the previous one is restored afterwards.
        RenderTexture.active = renderT;
        texture2d.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Apply uploads the read pixels so that sprites built from the texture show them.
        texture2d.Apply();
        texture2d.name = "mm";
        RenderTexture.active = oldActive;
        return texture2d;
    }
    /// <summary>
    /// Shows the "bgb" background, creating it under root if it is absent, then runs func one frame
    /// later with the script position saved at the start.
    /// </summary>
    private IEnumerator showblack(string func="")
    {
        mylog("showblack");
        int nn = 0;
        if (func == "readscript") nn = scriptnum;
        GameObject clone;
        if (!GameObject.Find("bgb"))
        {
            clone = (GameObject)Instantiate(myload("bg/bgb", typeof(GameObject)));
            clone.transform.SetParent(GameObject.Find("root").transform);
            float ry = 1f;
            // Scales up on screens wider than 16:9, e.g. aspect 2.0 gives about 1.125; 16:9 or
            // narrower stays at 1.
            if (Camera.main.aspect > 1.778) ry = Camera.main.aspect / 1.778f;
            clone.transform.localPosition = new Vector3(0f, 0f, -20f);
            clone.transform.localScale = new Vector3(ry, ry, 1f);
            clone.name = "bgb";
        }
        else
        {
            clone = GameObject.Find("bgb");
        }
        // White with alpha 1 shows the bgbg sprite fully opaque in its own colours.
        clone.transform.Find("bgbg").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        // The background is drawn for one frame before func continues.
        yield return null;
        if (func != string.Empty)
        {
            if (func == "readscript")
                readscript(nn);
            else SendMessage(func);
        }
    }
}
