using DG.Tweening;
using UnityEngine;

/// <summary>
/// The burst shown where a holder is hit; it goes back to its pool after the duration.
/// </summary>
public class BlowEffect : MonoBehaviour
{
    public void Play(float duration, ComponentPool<BlowEffect> pool, Transform at)
    {
        transform.position = at.position;
        DOVirtual.DelayedCall(duration, () => pool.Return(this));
    }
}
