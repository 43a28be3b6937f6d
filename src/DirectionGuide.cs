using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An arrow at the edge of the screen that points toward an enemy while it is off the screen.
/// </summary>
public class DirectionGuide : MonoBehaviour
{
    public Camera camera;

    private BallHolderController target;

    public void Init(BallHolderController holder, Color color)
    {
        target = holder;
        GetComponent<Image>().color = color;
    }

    public void UpdatePosition()
    {
        // The guides are updated from the countdown's first frame on, one frame before Init.
        if (target == null)
        {
            return;
        }

        var screen = camera.WorldToScreenPoint(target.transform.position);
        var center = new Vector3(Screen.width / 2f, Screen.height / 2f);
        var offset = screen - center;
        offset.z = 0;
        if (screen.z < 0)
        {
            // Behind the camera the projection comes out mirrored.
            offset = -offset;
        }

        var edge = Mathf.Max(Mathf.Abs(offset.x) / center.x, Mathf.Abs(offset.y) / center.y);
        gameObject.SetActive(!target.isDead && (screen.z <= 0 || edge > 1));
        transform.position = center + offset / Mathf.Max(edge, 1e-5f);
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg);
    }
}
