/*
 * Animates a two-arm claw that drops onto the player, grips, and later lifts away. Rescue shows
 * the claw, turns on the player's position constraint and opens the arms. It then places the claw
 * 10 units up, drops it to local y 2 in 0.1 s and closes the arms to handleAngle. Bye releases the
 * constraint, reopens the arms, and raises the claw to y 15 over 1 s with a cubic ease-in before
 * hiding it.
 */
using DG.Tweening;
using UnityEngine;

public class RescueArm : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] UnityEngine.Animations.PositionConstraint playerConstraint;
    [SerializeField] Transform arm1;
    [SerializeField] Transform arm2;
    [SerializeField] float openAngle = 40;
    [SerializeField] float handleAngle = 20;

    void Start()
    {
        gameObject.SetActive(false);
    }
    [ContextMenu("rescueAnimation")]
    public void Rescue() {
        gameObject.SetActive(true);
        playerConstraint.constraintActive = true;
        // arm2 mirrors arm1 with the negated angle; for example, openAngle 40 gives +40° and −40°
        // about z.
        arm1.localRotation = Quaternion.Euler(0, 0, openAngle);
        arm2.localRotation = Quaternion.Euler(0, 0, -openAngle);
        transform.localPosition = Vector3.up * 10f;
        transform.DOLocalMoveY(2, 0.1f).OnComplete(() => {
            arm1.localRotation = Quaternion.Euler(0, 0, handleAngle);
            arm2.localRotation = Quaternion.Euler(0, 0, -handleAngle);
        });
    }
    [ContextMenu("Bye")]
    public void Bye() {
        playerConstraint.constraintActive = false;
        arm1.localRotation = Quaternion.Euler(0, 0, openAngle);
        arm2.localRotation = Quaternion.Euler(0, 0, -openAngle);
        transform.DOLocalMoveY(15, 1).SetEase(Ease.InCubic).OnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
