/*
 * Checks RateManager's dialog scheduling, rating outcomes, encrypted persistence and reset. It
 * uses a RateDialog prefab with a title Text, kept under an inactive holder. Saved state is
 * written straight through IOUtility's encrypted PlayerPrefs in StoredRate's shape. Opened URLs
 * are collected in Application.openedURLs, which is cleared for each test.
 */
using System;
using System.Globalization;
using HyperCasual;
using HyperCasual.Store.Rate;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RateTests : SceneTest
{
    /// <summary>
    /// The fields of RateManager's saved record.
    /// </summary>
    [Serializable]
    private class StoredRate
    {
        public int State;
        /// <summary>
        /// The change time is written as an invariant-culture string.
        /// </summary>
        public string changedStateDateTime;
    }

    private readonly GameObject prefab;

    public RateTests()
    {
        Application.openedURLs.Clear();
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        prefab = new GameObject("RateDialog");
        prefab.transform.SetParent(holder.transform);
        var title = new GameObject("Title").AddComponent<Text>();
        title.transform.SetParent(prefab.transform);
        prefab.AddComponent<RateDialog>().Set("titleText", title);
    }

    private RateManager Manager()
    {
        // Each call builds a new RateManager and Init loads whatever is saved, so a second call
        // acts as a reload.
        var manager = ScriptableObject.CreateInstance<RateManager>().Set("rateDialogPrefab", prefab);
        manager.Init();
        return manager;
    }

    [Theory]
    [InlineData(0, 13, true)]
    [InlineData(0, 11, false)]
    [InlineData(2, 24 * 366, true)]
    [InlineData(2, 24 * 364, false)]
    [InlineData(1, 24 * 366, false)]
    public void ShowRateDialogByStateAndInterval(int state, int hoursAgo, bool shown)
    {
        // State 0 shows the dialog after more than 12 hours (13 yes, 11 no), state 2 after about a
        // year (366 days yes, 364 no), and state 1 does not show it in these cases.
        IOUtility.PlayerPrefs.SaveEncryptedObject("RateData", new StoredRate { State = state, changedStateDateTime = DateTime.Now.AddHours(-hoursAgo).ToString(CultureInfo.InvariantCulture) });

        Assert.Equal(shown, Manager().ShowRateDialog());
        // When shown, the dialog's title reads Like our game?; otherwise no Title object exists.
        Assert.Equal(shown ? "Like our game?" : null, GameObject.Find("Title")?.GetComponent<Text>().text);
    }

    [Fact]
    public void RateMailsLowScoresAndOpensTheReviewPageForHighOnes()
    {
        var manager = Manager();
        // A score of 3 opens a feedback mail, 4 opens the market details page, and 5 on the iPhone
        // player opens the store's write-review page for the configured id.
        manager.Rate(3);
        manager.Rate(4);
        Application.platform = RuntimePlatform.IPhonePlayer;
        manager.Set("appStoreId", 123).Rate(5);
        Application.platform = RuntimePlatform.LinuxPlayer;

        Assert.Equal(new[]
        {
            $"mailto:feedback@studio.example?subject={Application.productName}%28{Application.version}%29%20Feedback&body=Please%20tell%20us%20what%20you%20didn%27t%20like%3A%20",
            $"market://details?id={Application.identifier}",
            "itms-apps://itunes.apple.com/app/id123?action=write-review",
        }, Application.openedURLs);
        // After a rating the dialog no longer shows.
        Assert.False(manager.ShowRateDialog());
    }

    [Fact]
    public void PostponeHidesTheDialogForTheInterval()
    {
        var manager = Manager();
        // Postponing hides the dialog and leaves CountToShow at 1.
        manager.Postpone();

        Assert.False(manager.ShowRateDialog());
        Assert.Equal(1, manager.CountToShow);
    }

    [Fact]
    public void DataSurvivesAReloadFromEncryptedPlayerPrefs()
    {
        Manager().Rate(5);
        // The saved string does not contain the field name in plain text, yet a reload restores
        // the score of 5 and a CountToShow of 1.
        Assert.DoesNotContain("RateScore", PlayerPrefs.GetString("RateData"));

        var reloaded = Manager();
        Assert.Equal(5, reloaded.RateScore);
        Assert.Equal(1, reloaded.CountToShow);
    }

    [Fact]
    public void IsValidNeedsBothStoreSettings()
    {
        var manager = Manager();
        Assert.False(manager.IsValid());

        // IsValid stays false with only appStoreId set and turns true once emailAdress is set as
        // well.
        manager.Set("appStoreId", 123);
        Assert.False(manager.IsValid());

        manager.Set("emailAdress", "support@example.org");
        Assert.True(manager.IsValid());
    }

    [Fact]
    public void ResetDataForgetsTheRating()
    {
        var manager = Manager();
        manager.Rate(5);
        // ResetData deletes the RateData key, zeroes the score and makes the dialog show again at
        // once.
        manager.ResetData();

        Assert.False(PlayerPrefs.HasKey("RateData"));
        Assert.Equal(0, manager.RateScore);
        Assert.True(manager.ShowRateDialog());
    }
}
