/*
 * Checks three framework helpers: the install-interval and open-interval conditions compare
 * elapsed time against a threshold with a chosen operator, and HasCustomAttribute reports whether
 * a reflected field carries a given attribute.
 */
using System;
using System.Reflection;
using HyperCasual;
using HyperCasual.Conditions;
using HyperCasual.Store.Rate;
using UnityEngine;
using Xunit;

public class FrameworkTests : SceneTest
{
    [Fact]
    public void IntervalFromInstallComparesTheTimeSinceInstall()
    {
        // The install time is stored as UTC ticks from two hours ago, so the one-hour threshold is
        // met and the three-hour one is not.
        PlayerPrefs.SetString("InstallDateTime", DateTime.UtcNow.AddHours(-2).Ticks.ToString());

        Assert.True(new IntervalFromInstallCondition(UnityTimeSpan.CreateFromTotalHours(1), CompareOperation.GreaterThanOrEqualTo).IsSatisfied());
        Assert.False(new IntervalFromInstallCondition(UnityTimeSpan.CreateFromTotalHours(3), CompareOperation.GreaterThanOrEqualTo).IsSatisfied());
    }

    [Fact]
    public void IntervalFromOpenComparesTheTimeSinceLaunch()
    {
        // Two seconds since launch fall between the 1 s and 3 s thresholds of the strict
        // greater-than checks below.
        Host.Run(2);

        Assert.True(new IntervalFromOpenCondition(UnityTimeSpan.CreateFromTotalSeconds(1), CompareOperation.GreaterThan).IsSatisfied());
        Assert.False(new IntervalFromOpenCondition(UnityTimeSpan.CreateFromTotalSeconds(3), CompareOperation.GreaterThan).IsSatisfied());
    }

    [Fact]
    public void HasCustomAttributeFindsTheAttributeOnAMember()
    {
        // index and isActive are private instance fields, so GetField needs both flags to find
        // them.
        var flags = BindingFlags.Instance | BindingFlags.NonPublic;

        Assert.True(typeof(RateStar).GetField("index", flags).HasCustomAttribute<SerializeField>(false));
        Assert.False(typeof(RateStar).GetField("isActive", flags).HasCustomAttribute<SerializeField>(false));
    }
}
