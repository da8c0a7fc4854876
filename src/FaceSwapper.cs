/*
 * Positions and swaps the layered sprites of a character built from separate body, hair, accessory
 * and face parts. creatcha places each named part from pixel offsets on a 933 by 1456 canvas.
 * changeface and changefaceh set an Animator pose, lay a new face sprite over the face bone and
 * fade it in with spriteFadeIn, which then calls clearface or clearfaceh by name through
 * SendMessage to remove the old face. creathair renders a hair prefab through its own camera, and
 * getTexture2d saves that render as a PNG.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FaceSwapper : MonoBehaviour
{
    void Start()
    {
    }


	/// <summary>
	/// Converts each part's top-left pixel position on a 933 by 1456 canvas into local units at 100
	/// pixels per unit, centred on the canvas with y pointing up. Only the first six entries of
	/// picx, picy and picz are read, one per name in chanam.
	/// </summary>
	void creatcha()
	{
		string[] chanam = new string[] {
			"myy_body",
			"myy_acc1",
			"myy_acc2",
			"fg_myy_face0",
			"myy_fhair",
			"myy_acc3"
		};
		int[] picx = new int[] { 0,
			445,
			296,
			323,
			282,
			283,
			597,
			639,
			337,
			346,
			0
		};
		int[] picy = new int[] { 476,
			582,
			474,
			308,
			10,
			178,
			85,
			103,
			0,
			713,
			93
		};
		float[] picz = new float[] {
			0f,
			-0.1f,
			-0.15f,
			-0.2f,
			-0.25f,
			-0.3f,
			-0.35f,
			-0.4f,
			-0.45f,
			-0.5f,
			-0.55f
		};

		for (int i = 0; i < chanam.Length; i++)
		{
			GameObject clone0 = GameObject.Find(chanam[i]);
			float h = 1456f;
			float w = 933f;
			float width = clone0.GetComponent<SpriteRenderer>().sprite.rect.width;
			float height = clone0.GetComponent<SpriteRenderer>().sprite.rect.height;
			float halfh = h / 2;
			// x is the sprite centre minus the canvas centre; for example, picx 445 and a sprite
			// 40 px wide give -(466.5 - 445 - 20)/100 = -0.015.
			float x = -(w / 2 - picx[i] - width / 2)/100;
			// y flips the pixel axis: with picy 476 and a sprite 504 px tall, (728 - 476 -
			// 252)/100 = 0.
			float y = (halfh - picy[i] - height / 2)/100;
			// Each later part gets a more negative z, which keeps the layers in a fixed depth
			// order.
			float z = picz[i];

			clone0.transform.localPosition = new Vector3(x, y, z);
            print(chanam[i] + "_x" + x + "_y" + y);
		}
	}

    public void changepos()
    {
        // Shows face 0 in pose 0 on the character named fg_myy.
        StartCoroutine(changeface("fg_myy", 0, 0));
    }

    public void changepos0()
    {
        // Shows face 4 in pose 2, so the sprite loaded is fg/fg_myy_face4.
        StartCoroutine(changeface("fg_myy", 4, 2));
    }

    /// <summary>
    /// The character is looked up by name and, if absent, by the name with "1" appended. The 0.3
    /// second wait lets the Animator move into the new pose before the new face is attached to the
    /// face bone.
    /// </summary>
    IEnumerator changeface(string name0, int facenum, int posenum)
    {
        print("changeface");
        GameObject clone0 = GameObject.Find(name0);
        if (!clone0)
        {
            clone0 = GameObject.Find(name0 + "1");
        }
        Animator an = clone0.GetComponent<Animator>();
        an.SetInteger("posenum", posenum);
        yield return new WaitForSeconds(0.3f);

        GameObject clone = (GameObject)Instantiate(Resources.Load("fg/faceimg",
              typeof(GameObject)));
        GameObject face0 = clone0.transform.Find("spine/chest/neck/face").gameObject;
        clone.transform.SetParent(face0.transform);
        Resources.UnloadUnusedAssets();
        // The -0.01 z offset is in the same direction creatcha uses for later layers, so the new
        // face sits over the old one until clearface removes it.
        clone.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        clone.transform.localScale = new Vector3(1f, 1f, 1f);
        clone.transform.localRotation = Quaternion.identity;
        clone.GetComponent<SpriteRenderer>().sprite =
            (Sprite)Resources.Load("fg/" + name0 + "_face" + facenum, typeof(Sprite));
        // The temporary name lets clearface tell the incoming face from the existing "faceimg"
        // child.
        clone.name = "tempface";
        // When the fade ends, spriteFadeIn sends "clearface" with name0 to this GameObject.
        StartCoroutine(spriteFadeIn(clone, 0.3f, "clearface", name0));
    }

    /// <summary>
    /// Runs after the fade: the old "faceimg" child is destroyed and "tempface" takes its name and
    /// z 0, leaving one "faceimg" for the next swap.
    /// </summary>
    void clearface(string name0)
    {
        print("clearface");
        GameObject clone0 = GameObject.Find(name0);
        if (!clone0)
        {
            clone0 = GameObject.Find(name0 + "1");
        }
        GameObject face0 = clone0.transform.Find("spine/chest/neck/face").gameObject;
        Destroy(face0.transform.Find("faceimg").gameObject);
        GameObject temp = face0.transform.Find("tempface").gameObject;
        temp.name = "faceimg";
        temp.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Same sequence as changeface for a rig whose face bone is at spine/neck/face, with no
    /// fallback to the name plus "1"; clearfaceh finishes it.
    /// </summary>
    IEnumerator changefaceh(string name0, int facenum, int posenum)
    {
        print("changefaceh");
        GameObject clone0 = GameObject.Find(name0);
        Animator an = clone0.GetComponent<Animator>();
        an.SetInteger("posenum", posenum);
        yield return new WaitForSeconds(0.3f);

        GameObject clone = (GameObject)Instantiate(Resources.Load("fg/faceimg",
              typeof(GameObject)));
        GameObject face0 = clone0.transform.Find("spine/neck/face").gameObject;
        clone.transform.SetParent(face0.transform);
        Resources.UnloadUnusedAssets();
        clone.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        clone.transform.localScale = new Vector3(1f, 1f, 1f);
        clone.transform.localRotation = Quaternion.identity;
        clone.GetComponent<SpriteRenderer>().sprite =
            (Sprite)Resources.Load("fg/" + name0 + "_face" + facenum, typeof(Sprite));
        clone.name = "tempface";
        StartCoroutine(spriteFadeIn(clone, 0.3f, "clearfaceh", name0));
    }

    /// <summary>
    /// Finishes changefaceh on the spine/neck/face bone the same way clearface does.
    /// </summary>
    void clearfaceh(string name0)
    {
        print("clearface");
        GameObject clone0 = GameObject.Find(name0);
        GameObject face0 = clone0.transform.Find("spine/neck/face").gameObject;
        Destroy(face0.transform.Find("faceimg").gameObject);
        GameObject temp = face0.transform.Find("tempface").gameObject;
        temp.name = "faceimg";
        temp.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Fades the sprite from transparent to opaque over roughly time seconds, optionally sliding it
    /// by x and y during the fade. It then calls func on this GameObject through SendMessage with
    /// funca; an empty func skips the call.
    /// </summary>
    IEnumerator spriteFadeIn(GameObject temp, float time, string func = "", string funca = "", float x = 0f, float y = 0f)
    {
        print("spritefadein");
        SpriteRenderer a1 = temp.GetComponent<SpriteRenderer>();
        Transform b1 = temp.GetComponent<Transform>();
        a1.color = new Color32(255, 255, 255, 0);
        while (a1.color.a < 1f)
        {
            if (x != 0f)
            {
                // Each frame moves deltaTime/time of the offset, so x is the distance covered over
                // the whole fade. Writing z as 0 here also drops any z offset.
                float posx = b1.localPosition.x + Time.deltaTime / time * x;
                b1.localPosition = new Vector3(posx, b1.localPosition.y, 0f);
            }
            if (y != 0f)
            {
                float posy = b1.localPosition.y + Time.deltaTime / time * y;
                b1.localPosition = new Vector3(b1.localPosition.x, posy, 0f);
            }
            // Alpha runs in 0–255 steps, and the byte cast truncates them. At 60 fps with time
            // 0.3, each frame adds 14 instead of 14.17, so the fade takes about 19 frames.
            double alpha = a1.color.a * 255f + Time.deltaTime / time * 255f;
            if (alpha > 255d)
            {
                alpha = 255d;
            }
            a1.color = new Color32(255, 255, 255, (byte)alpha);
            yield return null;
        }
        if (func != string.Empty)
        {
            SendMessage(func, funca);
        }
    }

    /// <summary>
    /// Renders hair prefab num once through its child camera "haircamera" into a new 1024 by 1024
    /// texture with a 24-bit depth buffer. The result is saved as fg1_hf{num}_temp.png under
    /// Application.dataPath.
    /// </summary>
    IEnumerator creathair(int num)
    {
        GameObject clonehair = (GameObject)Instantiate(Resources.Load("body/fg1_h" + num + "img",
              typeof(GameObject)));
        clonehair.transform.localPosition = new Vector3(0f, 0f, 0f);
        clonehair.name = "hairimg";

        Camera cc1 = clonehair.transform.Find("haircamera").gameObject.GetComponent<Camera>();
        RenderTexture tr = cc1.targetTexture;
        RenderTexture hairrt = new RenderTexture(1024, 1024, 24);
        cc1.targetTexture = hairrt;
        cc1.Render();
        getTexture2d(hairrt, "/fg1_hf" + num + "_temp.png");

        // After one frame, the camera's original target is restored and the temporary render
        // texture is released before the prefab is destroyed.
        yield return null;
        cc1.targetTexture = tr;
        hairrt.Release();

        Destroy(clonehair);
        Resources.UnloadUnusedAssets();
        yield return null;
    }


    /// <summary>
    /// Copies renderT into a new ARGB32 texture, writes it as a PNG to Application.dataPath plus
    /// path and returns it. A null renderT returns null and writes nothing. path is appended
    /// directly, so it must begin with a separator.
    /// </summary>
    Texture2D getTexture2d(RenderTexture renderT, string path = "/a1.png")
    {
        if (renderT == null)
        {
            return null;
        }
        int _width = renderT.width;
        int _height = renderT.height;
        //生成空白的贴图
        Texture2D mTexture = new Texture2D(_width, _height, TextureFormat.ARGB32, false);
        //得到老的激活的RenderTextrue
        RenderTexture old_rt = RenderTexture.active;
        //把RenderTexture赋值给当前激活的RenderTexture
        RenderTexture.active = renderT;
        //通过贴图接收RenderTexture上的图像信息
        mTexture.ReadPixels(new Rect(0, 0, _width, _height), 0, 0);
        // Apply uploads the pixels just read so the texture's GPU copy matches.
        mTexture.Apply();
        mTexture.name = "mm";

        byte[] bytes = mTexture.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + path, bytes);

        // Restoring the previous active render texture keeps later rendering unaffected by this
        // readback.
        RenderTexture.active = old_rt;
        return mTexture;
    }

    /// <summary>
    /// On each left-button press, casts a 2D ray from the camera through the cursor and logs the
    /// name of the collider hit.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray myRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(myRay.origin, myRay.direction);
            if (hit && hit.collider != null)
            {
                Debug.Log(hit.transform.name);
            }
        }
    }
}
