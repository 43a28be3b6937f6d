using UniRx;
using UnityEngine;

/// <summary>
/// The player's settings: the kill camera on the result, switched by its tabs (0 on, 1 off).
/// </summary>
public class SettingManager : SingletonMonoBehaviour<SettingManager>
{
    [SerializeField] private ButtonTabController killCameraTabs;

    private readonly ReactiveProperty<int> killCameraResult = new ReactiveProperty<int>(0);

    public bool EnableKillCameraResult => killCameraResult.Value == 0;

    private void Start()
    {
        killCameraTabs.Init(killCameraResult);
    }
}
