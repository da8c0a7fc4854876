/*
 * Four seconds after starting, fades out this object's parent through the gamestart component on
 * "root". cp sets an Animator pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class game2bt : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(startc());
    }

    private IEnumerator startc()
    {
        yield return new WaitForSeconds(4f);
        StartCoroutine(
            GameObject.Find("root").GetComponent<gamestart>().FadeOut((this.transform.parent).gameObject,0.3f));
    }

    public void cp()
    {
        Animator an = GetComponent<Animator>();
        int posenum = 1;
        // Substring needs a parent name of at least three characters. The float Random.Range
        // includes 5, so the cast gives 1 to 4, and 5 only at the exact maximum.
        if (transform.parent.name.Substring(0,3) == "bt0")
        {
            posenum = (int)Random.Range(1f, 5f);
        }

        an.SetInteger("posenum", posenum);
    }

    void Update()
    {

    }
}
