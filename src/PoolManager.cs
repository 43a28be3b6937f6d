using UnityEngine;

/// <summary>
/// The pools of snowballs and blow effects, kept under this object.
/// </summary>
public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    [SerializeField] private SnowBall snowBallPrefab;
    [SerializeField] private BlowEffect blowEffectPrefab;

    public ComponentPool<SnowBall> snowballPool { get; private set; }
    public ComponentPool<BlowEffect> blowEffectPool { get; private set; }

    private void Awake()
    {
        snowballPool = new ComponentPool<SnowBall>(transform, snowBallPrefab);
        blowEffectPool = new ComponentPool<BlowEffect>(transform, blowEffectPrefab);
    }
}
