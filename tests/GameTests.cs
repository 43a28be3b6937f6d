/*
 * Drives the scene built by GameScene.Build through whole matches. It covers holder movement,
 * collisions, props, falls and rescues, snowballs, the camera, the in-game and result UI, the
 * settings tabs and the roulette. Every test starts from the built scene stepped once by 0.02 s.
 * The helpers put two holders in contact (Touch), push a holder off the stage (Drop) or run its
 * physics update by hand (Drive). Many assertions pin exact tuning numbers, such as prop growth,
 * the scale cap of three and a camera distance that grows with scale.
 */
using System.Linq;
using Assets.Script;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's jobs, run in the start program's scene.
/// </summary>
public class GameTests : SceneTest
{
    private readonly GameScene scene;
    private BallHolderController Player => scene.Player;
    /// <summary>
    /// ToArray builds a new array on every access, so indexes follow the scene's current enemy
    /// order.
    /// </summary>
    private BallHolderController[] Enemies => scene.Enemies.ToArray();

    public GameTests()
    {
        scene = GameScene.Build();
        // One 0.02 s step runs the scene's start-up before the test body.
        Host.Step(0.02f);
    }

    private static bool Now(StateManager.State state) => StateManager.Instance.NowStateIs(state);
    private static string TextOf(string path) => GameObject.Find("UI").transform.Find(path).GetComponent<Text>().text;

    private void StartGame(string button)
    {
        scene.Click(button);
        // 4.1 seconds covers the path from the mode button through matching and the countdown into
        // the Game state, which the assertion confirms.
        Host.Run(4.1f);
        Assert.True(Now(StateManager.Game));
    }

    /// <summary>
    /// b comes to touch a from its side, so that each records the other as its last hitter.
    /// </summary>
    private static void Touch(BallHolderController a, BallHolderController b)
    {
        b.gameObject.SetActive(true);
        // b is activated, placed 0.9 units to a's right and given 0.05 s of simulation to collide.
        b.transform.position = a.transform.position + Vector3.right * 0.9f;
        Host.Run(0.05f);
    }

    private static void Drop(BallHolderController holder)
    {
        // The spot at x 30, y -7 is off the stage, so the 0.05 s run registers a fall.
        holder.transform.position = new Vector3(30, -7, 0);
        Host.Run(0.05f);
    }

    private static void Drive(BallHolderController holder, int steps)
    {
        for (var i = 0; i < steps; i++)
        {
            // Each iteration calls the holder's fixed update once and then steps 0.02 s, so N
            // steps move it exactly N times.
            holder._FixedUpdate();
            Host.Step(0.02f);
        }
    }

    [Fact]
    public void HolderMovesAndTurnsFromItsInputFasterWhenBiggerAndLandsOnce()
    {
        // A press, one step, then a 400-pixel drag to the right turns the player; 30 driven steps
        // are enough for it to face +x.
        Input.SetMouseButton(true);
        Host.Step(0.02f);
        Input.mousePosition += new Vector3(400, 0);
        Drive(Player, 30);
        Assert.True(Player.transform.forward.x > 0.999f);
        var start = Player.transform.position.x;
        Drive(Player, 10);
        var normal = Player.transform.position.x - start;
        Player.transform.localScale = Vector3.one * 3;
        start = Player.transform.position.x;
        Drive(Player, 10);
        // Ten steps cover 1.0 unit at scale 1 and 1.4 units at scale 3, so a bigger holder moves
        // faster.
        Assert.Equal(1.0f, normal, 2);
        Assert.Equal(1.4f, Player.transform.position.x - start, 2);

        Input.SetMouseButton(false);
        var landings = 0;
        Player.OnLanding += () => landings++;
        // Lifted one unit with the button released, the holder falls back; over 60 steps OnLanding
        // must fire exactly once, not on every grounded frame.
        Player.transform.position += Vector3.up;
        Drive(Player, 60);
        Assert.Equal(1, landings);
    }

    [Fact]
    public void TouchingHoldersPushEachOtherWithBlowEffectsFromThePool()
    {
        var enemy = Enemies[0];
        Touch(Player, enemy);
        Assert.Same(enemy, Player.lastBlowPlayer);
        Assert.Same(Player, enemy.lastBlowPlayer);
        // The enemy came in from the right, so the touch pushes the player toward -x and the enemy
        // toward +x.
        Assert.True(Player.GetComponent<Rigidbody>().velocity.x < 0 && enemy.GetComponent<Rigidbody>().velocity.x > 0);
        var pool = PoolManager.Instance.transform;
        // The pool's children are captured once, so the later check looks at these same effect
        // objects.
        var effects = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject).ToArray();
        // Each holder gets one blow effect, two in all, and after 1.7 s every captured pooled
        // object is inactive again.
        Assert.Equal(2, effects.Count(effect => effect.activeSelf && effect.GetComponent<BlowEffect>() != null));
        Host.Run(1.7f);
        Assert.DoesNotContain(effects, effect => effect.activeSelf);
    }

    [Fact]
    public void PropGrowsTheHolderByTwoTenthsUpToThreeAndIsDestroyed()
    {
        var props = GameObject.FindGameObjectsWithTag("Prop");
        Player.transform.position = props[0].transform.position;
        Host.Run(0.4f);
        // Unity's overloaded == reports a destroyed object as null, which a plain reference check
        // would not.
        Assert.True(props[0] == null);
        // One prop takes the scale from 1 to 1.2.
        Assert.Equal(1.2f, Player.transform.localScale.x, 3);

        // Starting above the cap at 3.05, another prop clamps the scale to exactly 3 instead of
        // adding 0.2.
        Player.transform.localScale = Vector3.one * 3.05f;
        Player.transform.position = props[1].transform.position;
        Host.Run(0.1f);
        Assert.Equal(3f, Player.transform.localScale.x);
    }

    [Fact]
    public void VsFallWithALifeIsRescuedToTheCentre()
    {
        // In VS mode with one life, the fall spends the life instead of killing the holder, and
        // the rescue arm appears.
        ClickObject.type = ClickObject.GameType.VS;
        Player.LifeCount = 1;
        var arm = Player.transform.Find("RescueArm").gameObject;
        Drop(Player);
        Assert.Equal(0, Player.LifeCount);
        Assert.True(arm.activeSelf);
        var body = Player.GetComponent<Rigidbody>();
        // Steps until the rescue releases the body from kinematic, capped at 300 steps so a stuck
        // rescue fails the assertion instead of hanging.
        for (var i = 0; i < 300 && body.isKinematic; i++)
        {
            Host.Step();
        }

        // The holder is set down within 0.05 of (0, 4, 0) and still alive, and the arm hides about
        // a second later.
        Assert.True(Vector3.Distance(new Vector3(0, 4, 0), Player.transform.position) < 0.05f);
        Assert.False(Player.isDead);
        Host.Run(1.1f);
        Assert.False(arm.activeSelf);
    }

    [Fact]
    public void VsMatchLostByThePlayerCreditsKillersAndFillsTheResultFromTheBottom()
    {
        StartGame("VSButton");
        var dead = 0;
        // Counting OnDead checks that the first enemy's death is raised exactly once across all
        // the later steps.
        Enemies[0].OnDead += () => dead++;
        Touch(Player, Enemies[0]);
        // Each enemy is touched just before it falls, so the player is its last hitter and gets
        // the kill.
        Drop(Enemies[0]);
        Host.Run(0.4f);
        Touch(Player, Enemies[1]);
        Drop(Enemies[1]);
        Host.Run(0.4f);
        Assert.True(Enemies[0].isDead);
        Assert.Equal(1, dead);
        Assert.Equal(2, Player.killCount);
        // Two kills leave the player at scale 1.6.
        Assert.Equal(1.6f, Player.transform.localScale.x, 3);

        var killer = Enemies[2];
        // With no lives left, the player's fall ends the match at once and opens Result.
        Player.LifeCount = 0;
        Touch(Player, killer);
        Drop(Player);
        Assert.True(Now(StateManager.Result));
        Host.Run(0.1f);
        var rows = GameObject.Find("UI").transform.Find("ResultUI/ForTop/OrderList");
        string Row(int i, string child) => rows.GetChild(i).Find(child).GetComponent<Text>().text;
        // Rows fill from the bottom in order of death: the first enemy to fall is fifth, the
        // second fourth and the player third, while the top two rows stay empty for holders still
        // alive.
        Assert.Equal(new[] { "", "", "You", Enemies[1].PlayerName, Enemies[0].PlayerName }, Enumerable.Range(0, 5).Select(i => Row(i, "Name")));
        Assert.True(rows.GetChild(2).Find("PlayerMark").gameObject.activeSelf);
        // The header reads 第3 for third place, and its tint is compared as strings, so the
        // rounding of Color.ToString applies.
        Assert.Equal("第3", TextOf("ResultUI/Header/HeaderText"));
        Assert.Equal(new Color(0.8f, 0.5f, 0.2f).ToString(), GameObject.Find("Header").GetComponent<Image>().color.ToString());
        // Experience comes from ScoreManager.CalcExp with two kills and rank three.
        Assert.Equal("+" + ScoreManager.CalcExp(2, 3), TextOf("ResultUI/ExpText"));
        Assert.Equal("击杀 : 2", TextOf("ResultUI/KillCount"));
        Assert.Equal("击杀者: " + killer.PlayerName, TextOf("ResultUI/ForUnder2/KillerName"));
        Assert.False(rows.gameObject.activeInHierarchy);

        // The kill cam follows the killer until it dies.
        var rig = Object.FindObjectOfType<CameraRig>();
        Host.Run(0.4f);
        Assert.True(rig.enabled);
        // The rig keeps 14.142 × 0.5 × (1 + 0.5 × scale) from the killer; at scale 1 that is
        // 14.142 × 0.5 × 1.5 ≈ 10.61.
        Assert.Equal(14.142f * 0.5f * (1 + 0.5f * killer.transform.localScale.x), Vector3.Distance(rig.transform.position, killer.transform.position), 2);
        Drop(killer);
        // When the followed killer falls, the rig is disabled.
        Assert.False(rig.enabled);
    }

    [Fact]
    public void VsMatchWonLeadsThroughSuccessToAResultThatSavesTheLivesAndContinuesToTitle()
    {
        StartGame("VSButton");
        Player.LifeCount = 2;
        // The held ball is captured after 0.6 s so the end of the test can check that it was put
        // away.
        Player.SetSnowBall();
        Host.Run(0.6f);
        var ball = Player.heldBall;
        foreach (var enemy in Enemies)
        {
            Drop(enemy);
        }

        // Dropping every enemy wins the match, and Success hands over to Result about two seconds
        // later.
        Assert.True(Now(StateManager.Success));
        Host.Run(2.1f);
        Assert.True(Now(StateManager.Result));
        // The two remaining lives are saved under Life, and the in-match count is set to zero.
        Assert.Equal(2, PlayerPrefs.GetInt("Life"));
        Assert.Equal(0, Player.LifeCount);
        Assert.Equal("第1", TextOf("ResultUI/Header/HeaderText"));
        Assert.Equal("Blank", GameObject.Find("Header").GetComponent<Image>().sprite.name);
        // Click returns false while the continue button cannot be used yet and true 2.4 s later;
        // Back then moves to Title in one step, deactivating the held ball and clearing heldBall.
        Assert.False(scene.Click("ContinueButton"));
        Host.Run(2.4f);
        Assert.True(scene.Click("ContinueButton"));
        Assert.True(Now(StateManager.Back));
        Host.Step();
        Assert.True(Now(StateManager.Title));
        Assert.False(ball.gameObject.activeSelf);
        Assert.Null(Player.heldBall);
    }

    [Fact]
    public void VsPlayerFallingAfterTheWinIsConfirmedOnce()
    {
        // With zero saved lives, the player has no rescue when it falls after the win.
        PlayerPrefs.SetInt("Life", 0);
        StartGame("VSButton");
        foreach (var enemy in Enemies)
        {
            Drop(enemy);
        }

        Assert.True(Now(StateManager.Success));
        // A fall after Success still ends in a single Result with first place, +3 experience and
        // exactly one You row.
        Player.transform.position = new Vector3(0, -5, -14);
        Host.Run(2.5f);
        Assert.True(Player.isDead);
        Assert.True(Now(StateManager.Result));
        Assert.Equal("第1", TextOf("ResultUI/Header/HeaderText"));
        Assert.Equal("+3", TextOf("ResultUI/ExpText"));
        var rows = GameObject.Find("UI").transform.Find("ResultUI/ForTop/OrderList");
        Assert.Single(Enumerable.Range(0, rows.childCount), i => rows.GetChild(i).Find("Name").GetComponent<Text>().text == "You");
    }

    [Fact]
    public void OverTimeFallIsAlwaysRescuedAndCountsForTheLastHitter()
    {
        StartGame("OverTimeButton");
        var enemy = Enemies[0];
        // In OverTime the enemy's fall is rescued (kinematic, not dead), yet the player as last
        // hitter still earns a kill, and its scale stays capped at 3.
        Player.transform.localScale = Vector3.one * 3.05f;
        Touch(Player, enemy);
        Drop(enemy);
        Assert.False(enemy.isDead);
        Assert.True(enemy.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1, Player.KillCountSum);
        Assert.Equal(3f, Player.transform.localScale.x);
        Assert.Equal("Untagged", enemy.tag);
        // The rescued enemy stays untagged during the rescue and gets its Player tag back after
        // 5.1 s.
        Host.Run(5.1f);
        Assert.Equal("Player", enemy.tag);
    }

    [Fact]
    public void SnowballIsHeldThrownAlongTheFacingAndPushesTheHolderItHits()
    {
        StartGame("VSButton");
        Player.SetSnowBall();
        Host.Run(0.6f);
        var ball = Player.heldBall;
        // After 0.6 s the held ball's Size reads 0.6.
        Assert.Equal(0.6f, ball.Size);

        // Outside the Game state Shoot leaves the ball held.
        StateManager.Instance.ShiftTo(StateManager.CountDown);
        Player.Shoot();
        Assert.Same(ball, Player.heldBall);

        StateManager.Instance.ShiftTo(StateManager.Game);
        // Every enemy but the first falls, leaving one target three units ahead along the player's
        // facing.
        foreach (var enemy in Enemies.Skip(1))
        {
            Drop(enemy);
        }

        var target = Enemies[0];
        target.transform.position = Player.transform.position + Player.transform.forward * 3;
        Player.Shoot();
        Assert.Null(Player.heldBall);
        // Once thrown, the ball has no anchor and accelerates along the player's facing; the hit
        // credits the player as last hitter and knocks the target upward.
        Assert.Null(ball.HolderAnchor);
        Assert.Equal(Player.transform.forward, ball.AccelDirection);
        Host.Run(0.3f);
        Assert.Same(Player, target.lastBlowPlayer);
        Assert.True(target.GetComponent<Rigidbody>().velocity.y > 0);
        Host.Run(0.3f);

        // The ball went back to the pool and comes out again as the next one.
        Assert.Same(ball, Player.heldBall);
        // The same instance is held again, with its Size back at 0.
        Assert.Equal(0f, ball.Size);
    }

    [Fact]
    public void CameraAndFacingFollowTheStates()
    {
        var camera = Object.FindObjectOfType<Camera>();
        // The Title state uses a field of view of 40 and CountDown uses 60; shifting back to Title
        // restores 40 and turns the player to a yaw of 135°.
        Assert.Equal(40, camera.fieldOfView);
        scene.Click("VSButton");
        Host.Run(1.1f);
        Assert.True(Now(StateManager.CountDown));
        Assert.Equal(60, camera.fieldOfView);
        Player.transform.localScale = Vector3.one * 2;
        Host.Step();
        // At scale 2 the camera sits 14.142 × 0.5 × 2 ≈ 14.14 from the player.
        Assert.Equal(14.142f * 0.5f * 2f, Vector3.Distance(camera.transform.position, Player.transform.position), 2);

        Input.SetMouseButton(true);
        Host.Step();
        // Dragging straight up turns the player to face +z.
        Input.mousePosition += new Vector3(0, 300);
        Host.Run(0.1f);
        Assert.Equal(Vector3.forward, Player.transform.forward);

        StateManager.Instance.ShiftTo(StateManager.Title);
        Assert.Equal(40, camera.fieldOfView);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 135, 0), Player.transform.rotation) < 0.01f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InGameUiShowsTheTimerLeaderboardAndKillsAndEndsOnTimeOut(bool playerLeads)
    {
        // OverTime opens with 02:00 on the timer; one kill shows +1 and 击杀:1.
        scene.Click("OverTimeButton");
        Host.Run(1.2f);
        Assert.Equal("02:00", TextOf("IngameUI/Timer"));
        Touch(Player, Enemies[0]);
        Drop(Enemies[0]);
        Assert.Equal("+1", TextOf("IngameUI/ScaleUp"));
        Assert.Equal("击杀:1", TextOf("IngameUI/KillCount"));

        for (var i = 0; i < 4; i++)
        {
            // The enemies' kill counts are set to 4, 3, 2 and 1, and the player gets 9 to lead or
            // 0 to come last.
            Enemies[i].KillCountSum = 4 - i;
        }

        Player.KillCountSum = playerLeads ? 9 : 0;
        scene.InGameUI.TimeCutDown = 65.3f;
        Host.Step();
        // With 65.3 s left the timer shows 01:06, so partial seconds round up.
        Assert.Equal("01:06", TextOf("IngameUI/Timer"));
        var rows = GameObject.Find("ShowRank").transform;
        Assert.Equal(playerLeads ? "You" : Enemies[0].PlayerName, rows.GetChild(0).Find("Name").GetComponent<Text>().text);
        // When the player is out of the top three, the fourth row shows its rank 第5 and the panel
        // grows from 120 to 150 tall.
        Assert.Equal(playerLeads ? "" : "第5", rows.GetChild(3).Find("PaiMing").GetComponent<Text>().text);
        Assert.Equal(playerLeads ? 120 : 150, ((RectTransform)GameObject.Find("RankPanel").transform).sizeDelta.y);

        // Time running out ends in Success for a leading player and in LosePlayer otherwise; the
        // result then ranks by kills, so the top row shows 9 or the best enemy's 4.
        scene.InGameUI.TimeCutDown = 0;
        Host.Step();
        Assert.True(Now(playerLeads ? StateManager.Success : StateManager.LosePlayer));
        Host.Run(2.2f);
        Assert.Equal("击杀", TextOf("ResultUI/ScoreLabel"));
        Assert.Equal(playerLeads ? "9" : "4", TextOf("ResultUI/ForTop/OrderList/Order(Clone)/Exp"));
        Assert.Equal(playerLeads ? "第1" : "第5", TextOf("ResultUI/Header/HeaderText"));
    }

    [Fact]
    public void SettingTabsWriteTheClickedIndexAndHighlightOnlyThatTab()
    {
        // The kill-cam result starts on; clicking the Off tab turns it off and moves the Selected
        // marker to that tab alone.
        Assert.True(SettingManager.Instance.EnableKillCameraResult);
        scene.Click("KillCamOff");
        Assert.False(SettingManager.Instance.EnableKillCameraResult);
        Assert.True(GameObject.Find("KillCamOff").transform.Find("Selected").gameObject.activeSelf);
        Assert.False(GameObject.Find("KillCamOn").transform.Find("Selected").gameObject.activeSelf);
    }

    [Fact]
    public void RouletteLaysOutSlicesByProbabilityAndStopsOnThePickedReward()
    {
        GameObject.Find("UI").GetComponent<ClickObject>().RouletteStart();
        var wheel = GameObject.Find("Wheel").transform;
        // There are four slices: the third covers 0.2 of the wheel and starts after 0.4 + 0.3 =
        // 0.7 of it, so it is rotated 0.7 × 360 = 252° backwards.
        Assert.Equal(4, wheel.childCount);
        var third = wheel.GetChild(2).Find("Base");
        Assert.Equal(0.2f, third.GetComponent<Image>().fillAmount);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, -252), third.localRotation) < 0.01f);

        Host.Run(3.1f);
        var picked = GameObject.Find("RewardText").GetComponent<Text>().text;
        var slice = Enumerable.Range(0, 4).Single(i => wheel.GetChild(i).Find("Message").GetComponent<Text>().text == picked);
        // Slice middles follow the same widths: for the third slice, (0.7 + 0.2 / 2) × 360 = 288°,
        // which the wheel's rotation must match once it stops.
        var middle = new[] { 0.2f, 0.55f, 0.8f, 0.95f }[slice] * 360;
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, middle), wheel.localRotation) < 0.01f);
    }
}
