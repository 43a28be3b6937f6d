using UnityEngine;

/// <summary>
/// A snowball. Held, it follows its holder's anchor; shot, it rolls along AccelDirection and grows
/// by SizeUpRatio a second. A shot ball pushes the holder it hits and then, like a ball that falls
/// into the dead area, goes back to the pool.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class SnowBall : MonoBehaviour
{
    [SerializeField] private float speed = 10f;

    private Rigidbody rigid;
    private Transform holderAnchor;
    private BallHolderController owner;
    private float size;

    public Vector3 AccelDirection { get; set; }
    public float SizeUpRatio { get; set; }

    public float Size
    {
        get { return size; }
        set
        {
            size = value;
            transform.localScale = Vector3.one * value;
        }
    }

    /// <summary>
    /// Setting an anchor holds the ball there, still and without gravity, for the holder the anchor
    /// belongs to.
    /// </summary>
    public Transform HolderAnchor
    {
        get { return holderAnchor; }
        set
        {
            holderAnchor = value;
            if (value == null)
            {
                return;
            }

            owner = value.GetComponentInParent<BallHolderController>();
            AccelDirection = Vector3.zero;
            SizeUpRatio = 0;
            rigid.useGravity = false;
            rigid.velocity = Vector3.zero;
        }
    }

    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (HolderAnchor != null)
        {
            transform.position = HolderAnchor.position;
            return;
        }

        rigid.velocity = new Vector3(AccelDirection.x * speed, rigid.velocity.y, AccelDirection.z * speed);
        Size += SizeUpRatio * Time.deltaTime;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (HolderAnchor != null)
        {
            return;
        }

        var holder = collision.gameObject.GetComponent<BallHolderController>();
        if (holder != null && holder != owner)
        {
            holder.OnHitBySnowBall((AccelDirection + Vector3.up * 0.7f) * 750f * (1f + Size), Size, owner);
            owner.HitSnowballToEnemy();
            LeavePlay();
        }
        else if (collision.gameObject.GetComponent<SnowBall>() != null)
        {
            owner.HitSnowballToSnowball();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DeadArea"))
        {
            LeavePlay();
        }
    }

    private void LeavePlay()
    {
        PoolManager.Instance.snowballPool.Return(this);
        owner.OnDestroyOwnsBall(this);
    }
}
