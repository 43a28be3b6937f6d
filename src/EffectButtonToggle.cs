using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab button that shows whether it is the selected one.
/// </summary>
public class EffectButtonToggle : Button
{
    [SerializeField] private GameObject selectedContents;

    public void ChangeContents(bool selected)
    {
        selectedContents.SetActive(selected);
    }
}
