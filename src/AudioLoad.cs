/*
 * Plays one random clip from audioClips once, on wake, only when PlayerStats enables effects and
 * an AudioSource is attached.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioLoad : MonoBehaviour
{
    public List<AudioClip> audioClips;


    void Awake()
    {
        if (PlayerStats.instance.enableEffects)
        {
            if (GetComponent<AudioSource>() != null)
            {
                // Integer Random.Range excludes its upper bound, so with Count 3 the index is 0, 1
                // or 2.
                GetComponent<AudioSource>().PlayOneShot(audioClips[Random.Range(0, audioClips.Count)]);
            }
        }

    }

    // Use this for initialization
    void Start ()
    {
        
    }
    
    // Update is called once per frame
    void Update ()
    {
		
	}
}
