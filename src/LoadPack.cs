using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns every prefab in the list, then removes itself two seconds later.
/// </summary>
public class LoadPack : MonoBehaviour
{
    public List<GameObject> pack;
    public string unpackMessage;

    // Start is called before the first frame update
    void Start()
    {
        for(int i = 0; i < pack.Count; i++)
        {
            Instantiate(pack[i]);
        }
        Destroy(gameObject, 2f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
