/*
 * One ranking row whose setters each fill a single field. Reset blanks the name and experience and
 * hides the icon and player mark, so a reused row shows nothing stale until it is set again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script
{
    /// <summary>
    /// One row of the result's ranking.
    /// </summary>
    public class Order : MonoBehaviour
    {
        [SerializeField] private Image background;
        [SerializeField] private Text orderText;
        [SerializeField] private Text nameText;
        [SerializeField] private Text expText;
        [SerializeField] private Image icon;
        [SerializeField] private Sprite[] rankIcons;
        [SerializeField] private GameObject playerMark;

        /// <summary>
        /// This is a local position, so it only fits a tween that works in the same parent's space.
        /// </summary>
        public Vector3 StarPos => transform.localPosition;

        public void SetOrder(int order, Color color)
        {
            orderText.text = ResultUI.NumToOrderText(order);
            background.color = color;
        }

        public void Reset()
        {
            nameText.text = string.Empty;
            expText.text = string.Empty;
            icon.gameObject.SetActive(false);
            playerMark.SetActive(false);
        }

        public void SetIsPlayer()
        {
            playerMark.SetActive(true);
        }

        public void SetName(string name)
        {
            nameText.text = name;
        }

        public void SetIcon(int rank)
        {
            // rank indexes rankIcons directly, so it must lie between 0 and rankIcons.Length - 1,
            // or an IndexOutOfRangeException is thrown.
            icon.sprite = rankIcons[rank];
            icon.gameObject.SetActive(true);
        }

        public void SetExp(int exp)
        {
            expText.text = exp.ToString();
        }
    }
}
