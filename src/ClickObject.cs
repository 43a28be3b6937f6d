using Ads;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the object "UI": the title's mode buttons, which set the game type and start matching, and
/// the calls to the ad network.
/// </summary>
public class ClickObject : MonoBehaviour
{
    public enum GameType
    {
        VS,
        OverTime
    }

    public static GameType type;
    public static bool hasaVedio;

    [SerializeField] private GameObject titleUI;
    [SerializeField] private Button vsButton;
    [SerializeField] private Button overTimeButton;
    [SerializeField] private RouletteUI rouletteUI;

    private void Start()
    {
        vsButton.onClick.AddListener(() => StartMatch(GameType.VS));
        overTimeButton.onClick.AddListener(() => StartMatch(GameType.OverTime));
        StateManager.Title.OnStart.Subscribe(_ => titleUI.SetActive(true));
        StateManager.Matching.OnStart.Subscribe(_ => titleUI.SetActive(false));
    }

    private void StartMatch(GameType gameType)
    {
        type = gameType;
        StateManager.Instance.ShiftTo(StateManager.Matching);
    }

    public bool IsVideo()
    {
        hasaVedio = AdService.IsRewardedVideoReady();
        return hasaVedio;
    }

    public void OnIntersClick(string placement)
    {
        AdService.ShowInterstitial(placement);
    }

    /// <summary>
    /// After the rewarded video the roulette shows and spins.
    /// </summary>
    public void RouletteStart()
    {
        AdService.ShowRewardedVideo(() =>
        {
            rouletteUI.gameObject.SetActive(true);
            rouletteUI.Spin();
        });
    }
}
