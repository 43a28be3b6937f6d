/*
 * Pools instances of a Component prefab through UniRx's ObjectPool, creating each new instance
 * under one shared parent.
 */
using UniRx.Toolkit;
using UnityEngine;

public class ComponentPool<T> : ObjectPool<T> where T : Component
{
    private readonly Transform parentTransform;
    private readonly T prefab;

    public ComponentPool(Transform parentTransform, T prefab)
    {
        this.parentTransform = parentTransform;
        this.prefab = prefab;
    }

    protected override T CreateInstance()
    {
        var instance = Object.Instantiate(prefab);
        instance.transform.SetParent(parentTransform);
        return instance;
    }
}
