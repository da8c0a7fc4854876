/*
 * Plays the se/opse clip on the AudioSource of the object named "se1"; each call reloads the clip
 * and restarts playback.
 */
using UnityEngine;

public class gameend3 : MonoBehaviour
{
    void Start()
    {

    }

    public void playse()
    {
        AudioSource se = GameObject.Find("se1").GetComponent<AudioSource>();

        se.clip = (AudioClip)Resources.Load("se/opse", typeof(AudioClip));
        se.Play();
    }

    void Update()
    {

    }
}
