/*
 * Keeps a name label in screen space above its holder, moving it each frame once SetPlayer has
 * been called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A holder's name on the screen, kept above it.
/// </summary>
public class NameAnchor : MonoBehaviour
{
    public Camera Camera;

    [SerializeField] private Text nameText;
    [SerializeField] private float height = 1.5f;

    private BallHolderController player;

    public void SetPlayer(BallHolderController holder)
    {
        player = holder;
        nameText.text = holder.PlayerName;
    }

    private void Update()
    {
        if (player != null)
        {
            // The offset grows with the holder's Y scale: height 1.5 at scale 2 puts the label 3
            // units above the pivot.
            transform.position = Camera.WorldToScreenPoint(player.transform.position + Vector3.up * height * player.transform.localScale.y);
        }
    }
}
