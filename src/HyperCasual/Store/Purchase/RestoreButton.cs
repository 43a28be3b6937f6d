/*
 * Drives a restore-purchases button whose interactability is the AND of three flags: platform
 * support, no restore in progress, and permission from PurchaseManager. Awake checks platform
 * support once. If it is supported, the button registers with PurchaseManager and refreshes its
 * state. If not, the configured fallback action is applied. A click disables the button until the
 * restore reports success or error. OnDestroy unregisters only instances that registered in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Store.Purchase
{
    [RequireComponent(typeof(Button))]
    public class RestoreButton : MonoBehaviour, IPurchaseButton
    {
        public enum ActionOnNonSupported
        {
            None,
            DisableButtonInteractive,
            DeactivateGameObject,
            DestroyGameObject
        }

        private Button _button;
        /// <summary>
        /// Lazily caches the Button; RequireComponent keeps one on the same GameObject, so
        /// GetComponent finds it.
        /// </summary>
        protected Button button
        {
            get
            {
                if (_button == null)
                {
                    _button = GetComponent<Button>();
                }
                return _button;
            }
        }

        protected bool isAvailableBySupported = false;

        [SerializeField]
        protected ActionOnNonSupported actionOnNonSupported = ActionOnNonSupported.DeactivateGameObject;

        protected bool isAvailableByRestoring = true;
        protected bool isAvailableByManager = true;

        protected void Awake()
        {
            isAvailableBySupported = PurchaseManager.IsPlatformToRestore();
            if (isAvailableBySupported)
            {
                PurchaseManager.Instance.AddButton(this);
                UpdateAvailable();
            }
            else
            {
                // With None the button is left as it is, and it is never registered with
                // PurchaseManager.
                switch (actionOnNonSupported)
                {
                    case ActionOnNonSupported.DisableButtonInteractive:
                        button.interactable = false;
                        break;
                    case ActionOnNonSupported.DeactivateGameObject:
                        gameObject.SetActive(false);
                        break;
                    case ActionOnNonSupported.DestroyGameObject:
                        Destroy(gameObject);
                        break;
                }
            }
        }

        protected void Start()
        {
            button.onClick.AddListener(() =>
            {
                // Locks the button while the restore runs; both the success and the error callback
                // unlock it, so a failed restore does not leave it disabled.
                isAvailableByRestoring = false;
                UpdateAvailable();

                PurchaseManager.Instance.RestorePurchases(() =>
                {
                    isAvailableByRestoring = true;
                    UpdateAvailable();
                }, (PurchaseManager.Error err) =>
                {
                    isAvailableByRestoring = true;
                    UpdateAvailable();
                });
            });
        }

        protected void OnDestroy()
        {
            // Only supported instances were added in Awake, so only those are removed here.
            if (isAvailableBySupported)
            {
                PurchaseManager.Instance.RemoveButton(this);
            }
        }

        protected void UpdateAvailable()
        {
            // Any single false flag disables the button. For example, after a restore finishes, a
            // manager flag of false still keeps it off until EnableButton(true).
            button.interactable = isAvailableBySupported && isAvailableByRestoring && isAvailableByManager;
        }

        public void UpdateButton()
        {

        }
        
        /// <summary>
        /// Sets the manager-controlled flag; the button becomes interactable only if support and
        /// the restore flag also hold.
        /// </summary>
        public void EnableButton(bool enable)
        {
            isAvailableByManager = enable;
            UpdateAvailable();
        }
    }
}
