using System.Collections.Generic;
using UnityEngine;

public class IconPack : MonoBehaviour
{
    public List<Sprite> sprites;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public Sprite GetSprite(int num) {
        // An index at or past the end falls back to the first sprite. A negative index or an empty
        // list still throws.
        if (num < sprites.Count)
            return sprites[num];
        else
            return sprites[0];
    }

    public Sprite GetRandomSprite() {
        // The upper bound is exclusive, so any sprite can be chosen. An empty list throws.
        return sprites[Random.Range(0, sprites.Count)];
    }
}
