/*
 * Turns taps or left-clicks on 2D colliders tagged QuestPoint into calls to that QuestPoint's
 * Click. Mouse input is kept only in the Windows editor; elsewhere Start forces touch mode. In
 * touch mode, every touch ending this frame is raycast.
 */
using UnityEngine;

public class TapController : MonoBehaviour 
{
    public bool mouse;
	// Use this for initialization
	void Start ()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            mouse = false;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!mouse)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    // A zero direction makes the ray a point test at the tapped world position.
                    RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector2.zero, 100f);
                    if (raycast.collider != null && raycast.collider.tag == "QuestPoint")
                    {
                        raycast.collider.GetComponent<QuestPoint>().Click();
                    }
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonUp(0))
            {
                RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f);
                if (raycast.collider != null && raycast.collider.tag == "QuestPoint")
                {
                    raycast.collider.GetComponent<QuestPoint>().Click();
                }
            }
        }
    }
      
}
