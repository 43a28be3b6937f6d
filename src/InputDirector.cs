/*
 * Turns to yaw 135 degrees whenever Title starts. On every CountDown and Game update it turns this
 * transform to look along the swipe input's Direction.
 */
using UniRx;
using UnityEngine;

public class InputDirector : MonoBehaviour
{
    [SerializeField] Transform target = default;

    [SerializeField] SwipeController input = default;
    private void Start()
    {
        StateManager.Title.OnStart.Subscribe(_ => transform.rotation = Quaternion.Euler(0, 135, 0));

        Observable
            .Merge(
                StateManager.CountDown.OnUpdate,
                StateManager.Game.OnUpdate
            )
            .Subscribe(_ =>
            {
                            transform.LookAt(transform.position + input.Direction);
            });
    }
}
