/*
 * Keeps the camera in a fixed direction from a target and pulls it back as the target's X scale
 * grows.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    [SerializeField] private Transform Target = default;
    private Vector3 defaultDir;
    private float defaultDistance;

    private float currentDistance;
    [SerializeField] private float ratioBySize = 1f;

    void Start()
    {
        defaultDir = transform.position - Target.position;
        // With ratioBySize 0.5 and a starting distance of 10, the base is 5. That gives a distance
        // of 7.5 at scale 1 and 12.5 at scale 3.
        defaultDistance = defaultDir.magnitude * (1 - ratioBySize);
        defaultDir = defaultDir.normalized;
        currentDistance = defaultDistance;
    }

    void Update()
    {
        currentDistance = defaultDistance * (1 + ratioBySize * Target.localScale.x);
        transform.position = Target.position + defaultDir * currentDistance;
    }

    public void ChangeTarget(Transform newTarget)
    {
        Target = newTarget;
    }
}
