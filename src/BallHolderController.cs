/*
 * Controls one snowball-rolling character: it moves the body from an input direction, checks
 * whether it is grounded, holds and fires a pooled snowball, and handles falls into a DeadArea
 * trigger. An outside caller must run _FixedUpdate on every physics step. That step refreshes the
 * grounded flag before moving, and _MakeSnowBall waits on that flag, so new balls depend on those
 * ticks. Collisions and hits record lastBlowPlayer, which gets the kill credit when this holder
 * later falls. Kills and prop pickups grow the holder up to scale 3, and scale also raises
 * movement speed. Update runs the timers that debounce repeated falls and that keep the Player tag
 * off during the respawn window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour
{
    public string PlayerName { get; set; }
    public bool isDead { get; private set; }
    public int killCount { get; private set; }
    public int LifeCount { get; set; }
    public int Rank { get; set; }

    /// <summary>
    /// The pooled ball being carried. It is null after a shot, after a pool return, or after the
    /// carried ball is destroyed, until _MakeSnowBall finishes.
    /// </summary>
    public SnowBall heldBall { get; private set; }

    public event Action OnDead;
    public event Action<Vector3> OnJumping;
    public event Action OnLanding;
    /// <summary>
    /// Another holder's fall handler invokes this on the hitter and passes in the fallen holder's
    /// killCount.
    /// </summary>
    public event Action<int> OnKillPlayer;
    public event Action OnHitSnowballToSnowball;
    public event Action OnHitSnowballToPlayer;

    /// <summary>
    /// Anchor that a rented ball follows while it is held; ShootSnowBall clears the link.
    /// </summary>
    [SerializeField] private GameObject snowBallHoldPos;
    [SerializeField] private float MoveSensitivity = 1.0f;
    [SerializeField] private float RotateSensitivity = 1.0f;
    [SerializeField] private ISnowBallInput input;
    [SerializeField] private RescueArm RescueObject;
    /// <summary>
    /// Only the non-VS fall path raises this. ComparePersonByKillCount sorts on it, highest first.
    /// </summary>
    public int KillCountSum;
    /// <summary>
    /// Set after a non-VS fall. Update then counts relivetime down and keeps the tag Untagged until
    /// it runs out.
    /// </summary>
    public bool relive;

    [SerializeField] private float DefScale = 1.0f;

    private Rigidbody rigid;
    /// <summary>
    /// The other holder from the latest player collision or snowball hit. A fall credits the kill
    /// to it.
    /// </summary>
    public BallHolderController lastBlowPlayer { get; private set; }
    /// <summary>
    /// While this is true, UpdatePosition ignores input so the rescue tweens control the transform.
    /// </summary>
    private bool isRescued = false;
    int onGroundConditionLayerMask = default;
    private bool isStanding = true;
    /// <summary>
    /// Handle of the pending _MakeSnowBall coroutine, kept so the Back state can stop it.
    /// </summary>
    Coroutine snowballMakingReserve;
    /// <summary>
    /// Fall debounce timer. A fall is handled only while this is at most 0.2; it is then set to 3
    /// and counted down in Update, so later entries are ignored for about 2.8 s.
    /// </summary>
    private float time = 0;
    float relivetime = 5f;

    void Start()
    {
        rigid = GetComponent<Rigidbody>();
        onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider");
        // Every countdown start resets the standing, dead and kill state.
        StateManager.CountDown.OnStart.Subscribe(_ => { Init(); });
        // Kill reward: the holder tweens 0.3 larger over 0.3 s, or is clamped to 3 if it is
        // already at 3 or more. For example, scale 2.8 grows to 3.1, and the next kill clamps it
        // back to 3.
        OnKillPlayer += (int enemyKillCount) =>
        {
            killCount++;
            enemyKillCount++;
            if (transform.localScale.x >= 3)
                transform.localScale = new Vector3(3, 3, 3);
            else
                transform.DOScale(transform.localScale.x + 0.3f, 0.3f)
                    .SetEase(Ease.OutBack)
                    .OnComplete(() => { transform.position += new Vector3(0, 0.01f, 0); });
        };
        // When the Back state starts, a held ball that is still active goes back to the pool, and
        // a pending ball creation is stopped unless the holder is dead. Any exception is only
        // logged.
        StateManager.Back.OnStart.Subscribe(_ =>
        {
            try
            {
                if (heldBall != null && heldBall.gameObject.activeSelf)
                {
                    PoolManager.Instance.snowballPool.Return(heldBall);
                    heldBall = null;
                }

                if (!isDead && snowballMakingReserve != null)
                {
                    StopCoroutine(snowballMakingReserve);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        });
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DeadArea"))
        {
            // In VS mode a fall uses up one life and plays the rescue lift. With no lives left, it
            // credits lastBlowPlayer with the kill and marks this holder dead.
            if (ClickObject.type == ClickObject.GameType.VS)
            {
                print("Dead");

                if (time <= 0.2f)
                {
                    time = 3;

                    if (LifeCount > 0)
                    {
                        Debug.Log("IMLIFE");
                        LifeCount--;
                        isRescued = true;
                        // The body is kinematic during the lift so physics does not fight the
                        // tweens. The Y tween's OnComplete turns physics and input back on.
                        rigid.isKinematic = true;

                        // Each axis tweens on its own after a 0.3 s delay, bringing the holder to
                        // (0, 4, 0) over 2 s.
                        transform.DOMoveX(0, 2f).SetEase(Ease.OutCirc).SetDelay(0.3f);
                        transform.DOMoveZ(0, 2f).SetEase(Ease.OutCirc).SetDelay(0.3f);
                        transform.DOMoveY(4, 2f).SetEase(Ease.InOutBack).SetDelay(0.3f).OnComplete(() =>
                        {
                            rigid.isKinematic = false;
                            isRescued = false;
                            RescueObject.Bye();
                        });
                        RescueObject.Rescue();
                    }
                    else
                    {
                        if (lastBlowPlayer != null)
                        {
                            lastBlowPlayer.OnKillPlayer?.Invoke(killCount);
                        }

                        isDead = true;
                        OnDead?.Invoke();
                    }
                }
            }
            else if (!GameObject.Find("UI").transform.Find("ResultUI").gameObject.activeSelf &&
                     !GameObject.Find("UI").transform.Find("SuccessUI").gameObject.activeSelf)
            {
                // Outside VS mode a fall never ends play. While neither result screen is shown, the
                // holder is lifted back, the last hitter's KillCountSum rises by one, and the
                // ranking is re-sorted.
                if (time <= 0.2f)
                {
                    time = 3;
                    Debug.Log("IMLIFE");
                    isRescued = true;
                    rigid.isKinematic = true;

                    transform.DOMoveX(0, 2f).SetEase(Ease.OutCirc).SetDelay(0.3f);
                    transform.DOMoveZ(0, 2f).SetEase(Ease.OutCirc).SetDelay(0.3f);
                    transform.DOMoveY(4, 2f).SetEase(Ease.InOutBack).SetDelay(0.3f).OnComplete(() =>
                    {
                        rigid.isKinematic = false;
                        isRescued = false;
                        RescueObject.Bye();
                    });

                    // Every holder is lifted, but only the object named Player shows the rescue
                    // arm.
                    if (gameObject.name == "Player")
                    {
                        RescueObject.Rescue();
                    }

                    if (lastBlowPlayer != null)
                    {
                        lastBlowPlayer.KillCountSum += 1;
                        lastBlowPlayer.OnKillPlayer.Invoke(killCount);
                        // The sort runs right after the credit so the InGameUI rank list reflects
                        // the new KillCountSum.
                        GameObject.Find("UI").transform.Find("IngameUI").GetComponent<InGameUI>().playerRank
                            .Sort(new ComparePersonByKillCount());
                    }

                    relive = true;
                }

                return;
            }
        }
        else if (other.gameObject.CompareTag("Player"))
        {
            // The push runs along the line between the two centers, times 100, and is not
            // normalized, so centers closer together give a weaker impulse.
            Vector3 knockback = transform.position - other.transform.position;
            rigid.AddForce(knockback * 100, ForceMode.Impulse);
        }

        return;
    }

    /// <summary>
    /// Builds the launch impulse for the other holder. It takes the normalized direction from a
    /// point 0.5 ahead of this holder, replaces y with 0.7 times |x|+|z|, then scales by 750 and by
    /// (1 + size). For example, (0.6, 0, 0.8) becomes (450, 735, 600), and at size 1 that doubles
    /// to (900, 1470, 1200).
    /// </summary>
    void OnHitPlayer(float size, GameObject player)
    {
        Vector3 shotDir = player.transform.position - (transform.position + transform.forward * 0.5f);
        shotDir = shotDir.normalized;
        shotDir.y = Mathf.Abs(shotDir.x) + Mathf.Abs(shotDir.z);
        shotDir.y *= 0.7f;
        shotDir *= 750f;

        Vector3 force = (1f + size) * shotDir;

        // Passing this holder lets the target record it as lastBlowPlayer.
        player.GetComponent<BallHolderController>().OnHitBySnowBall(force, transform.localScale.x, gameObject.GetComponent<BallHolderController>());
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            OnCollisionEnterPlayer(collision);
        }
        else if (collision.gameObject.tag == "Prop")
        {
            // A prop pickup grows the holder by 0.2 unless it is already at 3 or more, in which
            // case it is clamped to 3. The prop is destroyed either way.
            if (gameObject.transform.localScale.x < 3)
            {
                transform.DOScale(transform.localScale.x + 0.2f, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    transform.position += new Vector3(0, 0.01f, 0);
                });
            }
            else
            {
                gameObject.transform.localScale = new Vector3(3f, 3f, 3f);
            }

            Destroy(collision.gameObject);
        }


        // Any collision clears an AI holder's point. Every object not named Player needs an
        // AIInputWrapper for this line.
        if (gameObject.name != "Player")
        {
            gameObject.GetComponent<AIInputWrapper>().point = null;
        }
    }

    /// <summary>
    /// Both sides of a player collision run this, so each holder stores the other as lastBlowPlayer
    /// and each one is launched.
    /// </summary>
    public void OnCollisionEnterPlayer(Collision collision)
    {
        lastBlowPlayer = collision.gameObject.GetComponent<BallHolderController>();

        OnHitPlayer(transform.localScale.x, collision.gameObject);
    }

    /// <summary>
    /// Status runs first so that UpdatePosition and the waiting _MakeSnowBall see this step's
    /// grounded flag.
    /// </summary>
    public void _FixedUpdate()
    {
        UpdateStatus();
        UpdatePosition();
    }

    public void SetSnowBall()
    {
        MakeSnowBall(size: 0.6f);
    }

    /// <summary>
    /// Puts the holder back at the origin, facing 135 degrees about Y, at DefScale.
    /// </summary>
    public void initAttitude()
    {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.Euler(0, 135, 0);
        transform.localScale = Vector3.one * DefScale;
    }

    /// <summary>
    /// True when no ball is held (counted as size 0) or when the held ball is smaller than 0.6.
    /// </summary>
    public bool CanShoot()
    {
        return (heldBall != null ? heldBall.Size : 0f) < 0.6f;
    }

    /// <summary>
    /// This returns whenever CanShoot is true. So a shot, and the next ball 0.5 s later, happen
    /// only while a ball of size 0.6 or more is held.
    /// </summary>
    public void Shoot()
    {
        if (CanShoot())
        {
            return;
        }

        ShootSnowBall();
        MakeSnowBall(delayTime: 0.5f);
    }

    private void Init()
    {
        isStanding = true;
        isDead = false;
        killCount = 0;
    }

    /// <summary>
    /// Grounding comes from a downward ray of length 0.2, cast from 0.1 above the pivot against
    /// FieldCollider. OnLanding fires only on the step where the flag changes from false to true.
    /// </summary>
    private void UpdateStatus()
    {
        var canDown = Physics.Raycast(transform.position + Vector3.up * 0.1f,
            Vector3.down, 0.2f, onGroundConditionLayerMask);

        var isLanding = canDown && (isStanding ^ canDown);
        if (isLanding)
        {
            OnLanding?.Invoke();
        }

        isStanding = canDown;
    }

    private void UpdatePosition()
    {
        if (isRescued == true)
        {
            return;
        }

        float speed = 2f;

        var direction = input.Direction;
        // Each component is squared but keeps its sign, so 0.5 becomes 0.25 and -0.5 becomes
        // -0.25, which damps small inputs.
        direction.x = Mathf.Abs(direction.x) * direction.x;
        direction.y = Mathf.Abs(direction.y) * direction.y;
        if (direction.magnitude > 0.0f)
        {
            // RotateSensitivity is the slerp fraction toward the input, where 1 turns fully in one
            // step.
            var newDirection = Vector3.Slerp(transform.forward, direction, RotateSensitivity);
            var targetRotation = Quaternion.LookRotation(newDirection, Vector3.up);
            rigid.MoveRotation(targetRotation);

            // Step length grows 20% per unit of scale above 1. At scale 3 it is 2 ×
            // MoveSensitivity × 1.4 per call.
            rigid.MovePosition(rigid.position + speed * MoveSensitivity * newDirection
                                              * ((transform.localScale.x - 1f) * 0.2f + 1f));
        }
    }

    /// <summary>
    /// Only the newest handle is kept. An older pending coroutine still runs, but once a ball is
    /// held it exits.
    /// </summary>
    private void MakeSnowBall(float size = 0f, float delayTime = 0.5f)
    {
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
    }

    private IEnumerator _MakeSnowBall(float size, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // It waits until grounded, then stops if a ball is already held or the state is Title,
        // SkinUI or SettingUI. Otherwise it rents a ball from the pool, held at snowBallHoldPos.
        yield return new WaitUntil(() => isStanding);

        if (heldBall != null)
        {
            yield break;
        }

        if (StateManager.Instance.NowStateIs(StateManager.Title))
        {
            yield break;
        }

        if (StateManager.Instance.NowStateIs(StateManager.SkinUI))
        {
            yield break;
        }

        if (StateManager.Instance.NowStateIs(StateManager.SettingUI))
        {
            yield break;
        }

        // SetSnowBall passes size 0.6; the other callers use the default size of 0.
        heldBall = PoolManager.Instance.snowballPool.Rent();
        heldBall.Size = size;
        heldBall.HolderAnchor = snowBallHoldPos.transform;
    }

    /// <summary>
    /// Releases the ball along the current facing with gravity on and SizeUpRatio 0.3, then drops
    /// the reference. It does nothing during CountDown or when no ball is held.
    /// </summary>
    private void ShootSnowBall()
    {
        if (StateManager.Instance.NowStateIs(StateManager.CountDown))
        {
            return;
        }

        if (this.heldBall == null)
        {
            return;
        }

        heldBall.AccelDirection = transform.forward.normalized;
        heldBall.GetComponent<Rigidbody>().useGravity = true;
        heldBall.SizeUpRatio = 0.3f;
        heldBall.HolderAnchor = null;

        heldBall = null;
    }

    /// <summary>
    /// Only the ball this holder still carries triggers a replacement, which arrives after 0.5 s.
    /// </summary>
    public void OnDestroyOwnsBall(SnowBall destroiedBall)
    {
        if (heldBall == null)
        {
            return;
        }

        if (this.heldBall != destroiedBall)
        {
            return;
        }

        this.heldBall = null;

        MakeSnowBall(delayTime: 0.5f);
    }

    public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer)
    {
        rigid.AddForce(shotDir, ForceMode.Impulse);
        OnJumping?.Invoke(shotDir);

        // エフェクト
        var blowEffect = PoolManager.Instance.blowEffectPool.Rent();
        blowEffect.Play(1.6f, PoolManager.Instance.blowEffectPool, transform);

        // Recording the hitter here is what lets a later fall credit that holder.
        lastBlowPlayer = blowPlayer;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void HitSnowballToSnowball()
    {
        OnHitSnowballToSnowball?.Invoke();
    }

    public void HitSnowballToEnemy()
    {
        OnHitSnowballToPlayer?.Invoke();
    }

    /// <summary>
    /// time counts down to 0 and stays there. During relive the tag is Untagged, so the Player tag
    /// checks skip this holder for 5 s; after that the tag comes back.
    /// </summary>
    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
        }
        else
        {
            time = 0;
        }

        if (relive)
        {
            relivetime -= Time.deltaTime;
            gameObject.tag = "Untagged";
            if (relivetime <= 0)
            {
                relivetime = 5;
                relive = false;
                gameObject.tag = "Player";
            }
        }
    }

    /// <summary>
    /// Sorts by KillCountSum from highest to lowest, with nulls first. For example, sums 2, 5, 0
    /// sort as 5, 2, 0.
    /// </summary>
    public class ComparePersonByKillCount : IComparer<BallHolderController>
    {
        public int Compare(BallHolderController x, BallHolderController y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            if (x.KillCountSum < y.KillCountSum)
            {
                return 1;
            }

            if (x.KillCountSum > y.KillCountSum)
            {
                return -1;
            }

            return 0;
        }
    }
}
