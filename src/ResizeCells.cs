/*
 * Scales a GridLayoutGroup's cell size from a 1920×1080 reference to the current screen, once on
 * Start or on demand from the inspector context menu. For example, a startX of 192 on a 1280-wide
 * screen gives 128.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeCells : MonoBehaviour
{
    public float startX;
    public float startY;
    public GridLayoutGroup target;
    public float targetWidth;
    public float targetHeight;

	void Start ()
    {
        ResizeCell();
	}
	
	void Update ()
    {

    }

    [ContextMenu("ResizeCell")]
    public void ResizeCell()
    {
        if (target == null)
        {
            // Falls back to the grid on the same object when none is assigned.
            target = GetComponent<GridLayoutGroup>(); 
        }

        target.cellSize = new Vector2((startX / 1920) * Screen.width, (startY / 1080) * Screen.height);

        Debug.Log(Screen.width + "x" + Screen.height);
    }
}
