using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float lifeTime;
    // Start is called before the first frame update
    void Start()
    {
        // Plays the attached sound only if effects are on and an AudioSource exists.
        if (PlayerStats.instance.enableEffects && GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }
        // Destroyed after lifeTime seconds whether or not a sound played.
        Destroy(gameObject, lifeTime);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
