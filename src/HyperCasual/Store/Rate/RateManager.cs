/*
 * Decides when to show a rating dialog, records the player's answer, and sends the player to a
 * store review page or a feedback email. Per-player state (rate state, score, change count and
 * time of the last change) lives in a RateData record saved encrypted in PlayerPrefs under one
 * key. Init must run before ShowRateDialog, Rate, Postpone or the count properties, since they all
 * dereference that record. An Unrated player is eligible again once intervalOnPostponed has passed
 * since the last change, and a Refusal player once intervalOnRefused has passed. A Rated player is
 * never shown the dialog.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace HyperCasual.Store.Rate
{
    public class RateManager : SettingsObject<RateManager>, IInitializable
    {
        [SerializeField]
        private GameObject rateDialogPrefab;
        [NonSerialized]
        private RateDialog dialog;

        [Space]
        [SerializeField]
        private string titleLabelText = "Like our game?";

        [Header("iOS")]
        [SerializeField]
        private int appStoreId = DefaultAppStoreId;

        [Header("Android")]
        [SerializeField]
        private string emailAdress = DefaultEmailAdress;
        [SerializeField]
        private UnityTimeSpan intervalOnPostponed = UnityTimeSpan.CreateFromTotalHours(12);
        [SerializeField]
        private UnityTimeSpan intervalOnRefused = UnityTimeSpan.OneYear;

        [SerializeField]
        private string rateLabelText = "Rate now";
        [SerializeField]
        private string refuseLabelText = "No, thanks";
        [SerializeField]
        private string postponeLabelText = "Remind me later";

        /// <summary>
        /// IsValid compares the configured values against these defaults to detect settings left
        /// unconfigured.
        /// </summary>
        private const string DefaultEmailAdress = "feedback@studio.example";
        private const int DefaultAppStoreId = 0;

        [NonSerialized]
        private RateData data;
        private const string RateDataKey = "RateData";

        /// <summary>
        /// Serializable so the whole record can round-trip through the encrypted PlayerPrefs
        /// helpers; the date is kept as a string field because DateTime is not serialized directly.
        /// </summary>
        [Serializable]
        class RateData
        {
            public RateState State;
            public int RateScore;

            /// <summary>
            /// Incremented by every SetState call (rate or postpone), not by each display of the
            /// dialog.
            /// </summary>
            public int CountToShow;

            [SerializeField]
            private string changedStateDateTime;

            public RateData()
            {
                // A fresh record starts at DateTime.MinValue, so the time elapsed since then
                // exceeds any interval and a new player is eligible immediately.
                changedStateDateTime = DateTime.MinValue.ToString(CultureInfo.InvariantCulture);
            }

            public DateTime ChangedStateDateTime
            {
                // Stored in the invariant culture, so a change of device culture between sessions
                // reads the same date.
                get { return DateTime.Parse(changedStateDateTime, CultureInfo.InvariantCulture); }
                set { changedStateDateTime = value.ToString(CultureInfo.InvariantCulture); }
            }

            /// <summary>
            /// For example, with a change at 10:00 and a 12-hour interval, this returns false at
            /// 21:59 and true from 22:00 on local time.
            /// </summary>
            public bool IsAfterFromRateAction(UnityTimeSpan interval)
            {
                var dif = DateTime.Now - ChangedStateDateTime;
                return dif >= interval.ToTimeSpan();
            }
        }
        enum RateState
        {
            Unrated,
            Rated,
            Refusal
        }
        public void Init()
        {
            // Only the first call loads saved data; later calls return early.
            if (IsInitialized) return;
            IsInitialized = true;

            LoadData();
        }

        public int CountToShow { get { return data.CountToShow; } }
        public int RateScore { get { return data.RateScore; } }

        public bool ShowRateDialog()
        {
            var state = data.State;

            // Rated, and any other state, fall to default and never show the dialog.
            switch (state)
            {
                case RateState.Unrated:
                    if (!data.IsAfterFromRateAction(intervalOnPostponed))
                    {
                        return false;
                    }
                    break;
                case RateState.Refusal:
                    if (!data.IsAfterFromRateAction(intervalOnRefused))
                    {
                        return false;
                    }
                    break;
                default:

                    return false;
            }
            dialog = GetDialog();
            dialog.Show(titleLabelText);
            return true;
        }

        RateDialog GetDialog()
        {
            // The prefab is instantiated on first use and reused afterward. Unity's null
            // comparison is also true for a destroyed object, so a destroyed dialog is recreated.
            if (dialog == null)
            {
                var obj = GameObject.Instantiate(rateDialogPrefab);
                dialog = obj.GetComponent<RateDialog>();
            }
            return dialog;
        }


        public void OpenReviewPage()
        {
            // The Android market URL built from the app identifier is the default. On iPhone it is
            // replaced by the App Store write-review URL built from appStoreId.
            var url = string.Format("market://details?id={0}", Application.identifier);
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                url = string.Format("itms-apps://itunes.apple.com/app/id{0}?action=write-review", appStoreId);
            }
            Application.OpenURL(url);
        }
        public void OpenMailer(string subject, string body)
        {
            // Subject and body are escaped, so spaces or '&' in them reach the mail client intact.
            var url = string.Format("mailto:{0}?subject={1}&body={2}", emailAdress, Uri.EscapeDataString(subject), Uri.EscapeDataString(body));
            Application.OpenURL(url);
        }
        public void Rate(int score)
        {
            SetState(RateState.Rated, score);
            // Scores 1 to 3 open a feedback email, and 4 or higher opens the store review page.
            // The state is saved before the app hands off to the other application.
            if (score < 4)
            {
                var subject = string.Format("{0}({1}) Feedback", Application.productName, Application.version);
                OpenMailer(subject, "Please tell us what you didn't like: ");
            }
            else
            {
                OpenReviewPage();
            }
        }

        public void Postpone()
        {
            // Keeps the Unrated state but restamps the change time, so the dialog stays suppressed
            // for intervalOnPostponed counted from now.
            SetState(RateState.Unrated, 0);
        }

        void SetState(RateState state, int score = 0)
        {
            data.State = state;
            data.RateScore = score;

            data.CountToShow++;
            data.ChangedStateDateTime = DateTime.Now;
            SaveData();
        }


        void _RequestReview()
        {
        }

        /// <summary>
        /// Stops at the first default value found, so an unset App Store id is reported before an
        /// unset email address.
        /// </summary>
        public bool IsValid()
        {
            if (appStoreId == DefaultAppStoreId)
            {
                Debug.LogError("You must set a vaild App ID in AppStore.");
                return false;
            }

            if (emailAdress == DefaultEmailAdress)
            {
                Debug.LogError("You must set a vaild Email Adress.");
                return false;
            }

            return true;
        }

        void LoadData()
        {
            data = IOUtility.PlayerPrefs.LoadEncryptedObject<RateData>(RateDataKey);
            // If nothing is loaded (null), a fresh record is used; it is written only on the next
            // SetState.
            if (data == null)
            {
                data = new RateData();
            }
        }

        void SaveData()
        {
            IOUtility.PlayerPrefs.SaveEncryptedObject(RateDataKey, data);
        }

        [ContextMenu("Reset UserData")]
        public void ResetData()
        {
            // Removes the saved key and replaces the in-memory record, so the player becomes
            // eligible again at once.
            IOUtility.PlayerPrefs.DeleteEncryptedKey(RateDataKey);
            data = new RateData();
        }

        bool IInitializable.IsInitialized
        {
            get
            {
                return IsInitialized;
            }
        }
    }
}
