/*
 * Keeps one lazily made manager that sends purchase restores to a StoreBilling adapter and tracks
 * the buttons that register through AddButton and RemoveButton. A restore disables every
 * registered button, waits for the adapter's answer, then re-enables them all before passing
 * success or failure on to the caller. Buttons therefore stay locked for exactly as long as a
 * restore is pending.
 */
using System;
using System.Collections.Generic;
using Billing;
using UnityEngine;

namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// Talks to the store through its adapter and locks the registered buttons while a restore
    /// runs.
    /// </summary>
    public class PurchaseManager
    {
        public enum Error
        {
            PurchaseFailed,
        }

        private static PurchaseManager instance;

        private readonly IPurchaseAdapter adapter = new StoreBilling();
        private readonly List<IPurchaseButton> buttons = new List<IPurchaseButton>();

        public static PurchaseManager Instance
        {
            get
            {
                // Created on first access and never replaced, so the same adapter and button list
                // serve the whole run.
                if (instance == null)
                {
                    instance = new PurchaseManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Apple's stores ask for a restore button; the others restore on their own.
        /// </summary>
        public static bool IsPlatformToRestore()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
        }

        public void AddButton(IPurchaseButton button)
        {
            buttons.Add(button);
        }

        public void RemoveButton(IPurchaseButton button)
        {
            buttons.Remove(button);
        }

        public void RestorePurchases(Action onSuccess, Action<Error> onFailure)
        {
            // Buttons are locked before the request goes out, so none can start another restore
            // while this one is pending.
            EnableButtons(false);
            adapter.RestorePurchases(() =>
            {
                // Buttons are unlocked before the caller's callback runs, so the callback already
                // sees them usable.
                EnableButtons(true);
                onSuccess();
            }, (Error err) =>
            {
                EnableButtons(true);
                onFailure(err);
            });
        }

        private void EnableButtons(bool enable)
        {
            // The loop walks a copy, so an EnableButton call that adds or removes buttons does not
            // break it.
            foreach (var button in buttons.ToArray())
            {
                button.EnableButton(enable);
            }
        }
    }
}
