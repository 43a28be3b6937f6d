using UnityEngine;

/// <summary>
/// The player's input: the pointer dragged from where it went down, full at swipeLength pixels.
/// Up on the screen is forward on the field.
/// </summary>
public class SwipeController : ISnowBallInput
{
    [SerializeField] private float swipeLength = 200f;

    private Vector3 downPosition;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            downPosition = Input.mousePosition;
        }

        var drag = Input.GetMouseButton(0) ? (Input.mousePosition - downPosition) / swipeLength : Vector3.zero;
        Direction = new Vector3(drag.x, 0, drag.y);
    }
}
