using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// The reward roulette: one slice per reward, sized by its probability, and a spin that stops on a
/// reward picked by those probabilities.
/// </summary>
public class RouletteUI : MonoBehaviour
{
    [Serializable]
    public class RewardData
    {
        public float accumulationProb;
        public float probability;
        public Color baseColor;
        public Sprite icon;
        public string text;
        public string subText;
        public Color textColor;
    }

    [SerializeField] private RewardData[] rewards;
    [SerializeField] private RoulettePart partPrefab;
    [SerializeField] private Transform wheel;
    [SerializeField] private Text rewardText;
    [SerializeField] private float spinTime = 3f;

    private void Start()
    {
        // Each slice starts where the ones before it end.
        var accumulation = 0f;
        foreach (var reward in rewards)
        {
            reward.accumulationProb = accumulation;
            accumulation += reward.probability;
            Instantiate(partPrefab, wheel).Set(reward);
        }

        gameObject.SetActive(false);
        StateManager.Back.OnStart.Subscribe(_ => gameObject.SetActive(false));
    }

    /// <summary>
    /// Turns the wheel three times and on until the middle of the picked slice is at the top.
    /// </summary>
    public void Spin()
    {
        var pick = Random.value * rewards.Sum(reward => reward.probability);
        var picked = rewards.FirstOrDefault(reward => pick < reward.accumulationProb + reward.probability) ?? rewards.Last();
        rewardText.text = string.Empty;
        wheel.localRotation = Quaternion.identity;
        wheel.DOLocalRotate(new Vector3(0, 0, 360 * 3 + (picked.accumulationProb + picked.probability / 2) * 360), spinTime, RotateMode.FastBeyond360)
            .SetEase(Ease.OutCubic)
            .OnComplete(() => rewardText.text = picked.text);
    }
}
