/*
 * Copies the render texture mTex into a Texture2D, writes it to mm.png under the data path and
 * shows it as temp1's sprite.
 */
using System.IO;
using UnityEngine;

public class showtest : MonoBehaviour
{
    public RenderTexture mTex;
    public showtest()
    {

    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void btclick()
    {
        // The fixed 1024 by 1024 rect matches the size Player gives mTex; Sprite.Create requires
        // the rect to lie inside the texture.
        Rect rec = new Rect(0, 0, 1024, 1024);
        GameObject temp1 = GameObject.Find("temp1");
        temp1.GetComponent<SpriteRenderer>().sprite = Sprite.Create(getTexture2d(mTex), rec, new Vector2(0.5f, 0.5f));
    }
    public Texture2D getTexture2d(RenderTexture renderT)
    {
        if (renderT == null)
        {
            return null;
        }
        int width = renderT.width;
        int height = renderT.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
        Debug.Log("aaa" + width + "_" + height + "_" + Application.dataPath);
        // ReadPixels reads from RenderTexture.active, so this must come first.
        RenderTexture.active = renderT;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        tex.name = "mm";
        byte[] re = tex.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + "/mm.png", re);
        return tex;
    }
}
