/*
 * Plays whole matches through Program.Execute text commands (click, wait, drag, release) and
 * records each state's OnStart by name. The joined sequence is then checked against a pattern for
 * the mode: VS may skip Success, and OverTime ends through Success or LosePlayer.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// Whole matches through the start program's host events.
/// </summary>
public class StartProgramTests : SceneTest
{
    [Theory]
    [InlineData("VSButton", "^Title Matching CountDown Game (Success )?Result Back Title$")]
    [InlineData("OverTimeButton", "^Title Matching CountDown Game (Success|LosePlayer) Result Back Title$")]
    public void WholeMatchRunsFromTitleBackToTitle(string mode, string flow)
    {
        var scene = GameScene.Build();
        var states = new List<string>();
        foreach (var (name, state) in GameScene.States())
        {
            state.OnStart.Subscribe(_ => states.Add(name));
        }

        Host.Step();
        Assert.True(Program.Execute(scene, "click " + mode));
        Program.Execute(scene, "wait 4.5");
        var start = scene.Player.transform.position;
        // A 200-pixel upward drag held for 0.5 s must carry the player more than one unit along
        // +z.
        Program.Execute(scene, "drag 0 200");
        Program.Execute(scene, "wait 0.5");
        Assert.True(scene.Player.transform.position.z > start.z + 1);
        Program.Execute(scene, "release");
        // Keeps driving forward in one-second rounds until Result is reached, capped at 200 rounds
        // so the loop cannot run forever.
        for (var i = 0; i < 200 && !StateManager.Instance.NowStateIs(StateManager.Result); i++)
        {
            Program.Execute(scene, "drag 0 200");
            Program.Execute(scene, "wait 1");
        }

        Program.Execute(scene, "release");
        Program.Execute(scene, "wait 3");
        Assert.Contains("ExpText: +", scene.ScreenTexts());
        Program.Execute(scene, "click ContinueButton");
        Program.Execute(scene, "wait 0.1");

        Assert.Matches(flow, string.Join(" ", states));
        // After Continue, the title screen shows the VS label again.
        Assert.Contains("Label: VS", scene.ScreenTexts());
    }
}
