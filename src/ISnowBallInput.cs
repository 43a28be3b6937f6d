/*
 * Stores an input direction that subclasses set; any vector longer than 1 is normalized, so
 * Direction's magnitude never exceeds 1.
 */
using UnityEngine;

public class ISnowBallInput : MonoBehaviour
{
    Vector3 direction;

    public Vector3 Direction
    {
        get { return direction; }

        protected set
        {
            direction = value;
            if (direction.magnitude > 1.0f)
                direction = direction.normalized;
        }
    }

}
