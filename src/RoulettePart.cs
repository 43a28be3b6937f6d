/*
 * Lays out one roulette slice from a reward's share and cumulative share. The base image's fill
 * equals the probability and is rotated to the slice's start, and colors and texts come from the
 * reward. The label, subtext and icon are rotated by half of the slice's angular span.
 */
using UnityEngine;
using UnityEngine.UI;


public class RoulettePart : MonoBehaviour
{
    [SerializeField]
    Image Base;
    [SerializeField]
    Text message;
    [SerializeField]
    Image icon;
    [SerializeField]
    Text subText;

    public void Set(RouletteUI.RewardData reward)
    {
        // Example: accumulationProb 0.25 and probability 0.5 give minAngle −90, maxAngle −270,
        // halfSliceAngle −90 and a fill of 0.5.
        var minAngle = -reward.accumulationProb * 360;
        var maxAngle = -(reward.accumulationProb + reward.probability) * 360;
        var halfSliceAngle = (maxAngle - minAngle) / 2;
        Base.fillAmount = reward.probability;
        Base.transform.localRotation = Quaternion.Euler(0, 0, -reward.accumulationProb * 360);//ここでルーレットを配置
        Base.color = reward.baseColor;
        
        //set parameter
        icon.sprite = reward.icon;
        message.text = reward.text;
        subText.text = reward.subText;

        message.color = reward.textColor;
        subText.color = reward.textColor;
        icon.color = reward.textColor;

        //set angle
        message.transform.localRotation = Quaternion.Euler(0, 0, halfSliceAngle);
        subText.transform.localRotation = Quaternion.Euler(0, 0, halfSliceAngle);
        icon.transform.localRotation = Quaternion.Euler(0, 0, halfSliceAngle);
    }
}
