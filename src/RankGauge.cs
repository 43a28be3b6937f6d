using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's experience; the gauge fills once every expPerRank points.
/// </summary>
public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    [SerializeField] private Image gauge;
    [SerializeField] private Text expText;
    [SerializeField] private int expPerRank = 20;

    public void OnUpdateView(int exp)
    {
        gauge.fillAmount = exp % expPerRank / (float)expPerRank;
        expText.text = exp.ToString();
    }
}
