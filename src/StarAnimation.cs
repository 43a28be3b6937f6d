using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A star that flies from start to goal in local space, then reports it and removes itself.
/// </summary>
public class StarAnimation : MonoBehaviour
{
    [SerializeField] private float duration = 0.8f;

    public event Action OnComplete;

    public void PlayLocal(Vector3 start, Vector3 goal)
    {
        transform.localPosition = start;
        transform.DOLocalMove(goal, duration).SetEase(Ease.InCubic).OnComplete(() =>
        {
            OnComplete?.Invoke();
            Destroy(gameObject);
        });
    }
}
