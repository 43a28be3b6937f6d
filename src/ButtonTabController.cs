/*
 * Links a row of toggle buttons to an int setting. Each button writes its list index when clicked,
 * and only that button is shown as on.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ButtonTabController : MonoBehaviour
{
    [SerializeField] private List<EffectButtonToggle> buttons;

    public void Init(ReactiveProperty<int> setting)
    {
        var index = 0;
        foreach (var button in buttons)
        {
            var buttonIndex = index++;
            button.onClick.AddListener(() =>
            {
                setting.Value = buttonIndex;
                ChangeState(button);
            });
        }

        // setting.Value must be a valid index into buttons.
        ChangeState(buttons[setting.Value]);
    }

    void ChangeState(EffectButtonToggle clicked)
    {
        foreach (var button in buttons)
        {
            button.ChangeContents(false);
        }

        clicked.ChangeContents(true);
    }
}
