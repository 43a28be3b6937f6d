using System.Linq;
using UnityEngine;

/// <summary>
/// An enemy's input: toward its point, another living holder, picked again whenever the point is
/// cleared or its holder is out.
/// </summary>
public class AIInputWrapper : ISnowBallInput
{
    public Transform point;

    private void Update()
    {
        if (point == null || point.GetComponent<BallHolderController>().isDead)
        {
            var targets = GameObject.FindGameObjectsWithTag("Player")
                .Where(target => target != gameObject && !target.GetComponent<BallHolderController>().isDead)
                .ToArray();
            point = targets.Length > 0 ? targets[Random.Range(0, targets.Length)].transform : null;
        }

        var toPoint = point != null ? point.position - transform.position : Vector3.zero;
        Direction = new Vector3(toPoint.x, 0, toPoint.z);
    }
}
