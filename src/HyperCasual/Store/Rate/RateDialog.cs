/*
 * Shows a dialog by setting its title text and then activating its game object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Store.Rate
{
    public class RateDialog : MonoBehaviour
    {
        [SerializeField] private Text titleText;

        public void Show(string title)
        {
            titleText.text = title;
            gameObject.SetActive(true);
        }
    }
}
