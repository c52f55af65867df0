/*
 * Floats a world-space TextMesh label upward at Speed units per second. During the last second its
 * alpha tracks the remaining LifeTime, and the object is destroyed once LifeTime runs out.
 */
using UnityEngine;

public class GameText : MonoBehaviour
{
    public float Speed;
    public float LifeTime;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Renderer>().sortingLayerName = "Text";
    }

    // Update is called once per frame
    void Update()
    {
        if (LifeTime > 0)
        {
            LifeTime -= Time.deltaTime;
            if (LifeTime <= 1)
            {
                // Alpha equals the seconds left, so 0.5 s remaining gives half opacity.
                GetComponent<TextMesh>().color = new Color(GetComponent<TextMesh>().color.r, GetComponent<TextMesh>().color.g, GetComponent<TextMesh>().color.b, LifeTime);
            }
        }
        else
        {
            Destroy(gameObject);
        }
        transform.position += transform.up * Speed * Time.deltaTime;
    }

    public void CreateText(string text, Color color, int fontSize)
    {
        GetComponent<TextMesh>().text = text;
        GetComponent<TextMesh>().color = color;
        GetComponent<TextMesh>().fontSize = fontSize;
    }
}
