/*
 * Moves the camera between a fixed title pose and a fixed in-game pose, and turns the follow rig
 * on or off as game states start. At countdown the rig follows the player. At result, if kill-cam
 * mode is on and the last hitter is alive, the rig follows that hitter until it dies.
 */
using HyperCasual;
using UniRx;
using UnityEngine;

public class CameraState : MonoBehaviour
{
    [SerializeField] private BallHolderController Player = default;
    [SerializeField] private Camera camera = default;
    [SerializeField] private CameraRig cameraRig = default;
    [SerializeField] private CameraSetting InTitleSetting;
    [SerializeField] private CameraSetting InGameSetting;

    /// <summary>
    /// Kill cam needs the setting enabled and a playerOrder of 2 or more.
    /// </summary>
    private bool isKillCamMode =>
        SettingManager.Instance.EnableKillCameraResult && ScoreManager.Instance.playerOrder >= 2;

    /// <summary>
    /// Starts at -1 so the first ChangeTitleState in Awake always applies. A value of 1 means the
    /// in-game pose is active, 2 the title pose; a repeat call for the active pose returns early.
    /// </summary>
    private int index = -1;

    private void Awake()
    {
        ChangeTitleState();
    }

    private void Start()
    {
        // The rig starts disabled here and is disabled again on every Title start.
        cameraRig.enabled = false;
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            cameraRig.enabled = false;
            ChangeTitleState();
        });
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            cameraRig.enabled = true;
            cameraRig.ChangeTarget(Player.transform);
            ChangeGameState();
        });
        StateManager.Success.OnStart.Subscribe(_ => { cameraRig.enabled = false; });
        StateManager.LosePlayer.OnStart.Subscribe(_ => { cameraRig.enabled = false; });
        StateManager.Result.OnStart.Subscribe(_ =>
        {
            {
                var killer = Player.lastBlowPlayer;
                if (isKillCamMode && killer != null)
                {
                    if (killer.isDead)
                    {
                        return;
                    }

                    cameraRig.enabled = true;
                    cameraRig.ChangeTarget(killer.transform);
                    // Following stops once that killer dies.
                    killer.OnDead += () => { cameraRig.enabled = false; };
                }
            }
        });
    }

    public void ChangeGameState()
    {
        if (index == 1)
        {
            return;
        }

        index = 1;
        ChangeState(InGameSetting);
    }

    public void ChangeTitleState()
    {
        if (index == 2)
        {
            return;
        }

        index = 2;
        cameraRig.enabled = false;
        ChangeState(InTitleSetting);
    }

    private void ChangeState(CameraSetting setting)
    {
        camera.transform.position = setting.position;
        camera.transform.rotation = Quaternion.Euler(setting.rotation);
        camera.fieldOfView = setting.FieldOfView;
    }

    /// <summary>
    /// Inspector data for a pose. rotation holds Euler angles in degrees.
    /// </summary>
    [System.Serializable]
    private class CameraSetting
    {
        public Vector3 position, rotation;
        public float FieldOfView;
    }
}
