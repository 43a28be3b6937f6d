using System;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// Kills and experience of a match, and the order in which the holders drop out of it.
/// </summary>
public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
    [SerializeField] private BallHolderController player;

    private readonly ReactiveProperty<int> killPerOneGame = new ReactiveProperty<int>();

    public int playerOrder { get; private set; }
    public int KillPerOneGame => killPerOneGame.Value;
    public IObservable<int> OnUpdateKillPerOneGame => killPerOneGame;
    public int currentExp { get; private set; }
    public int Exp { get; private set; }

    /// <summary>
    /// Each holder as it drops out of the match; the player too when it dies or the match ends.
    /// </summary>
    public event Action<BallHolderController> OnAddPlayerName;

    /// <summary>
    /// Two points a kill, and three, two or one more for the first three places.
    /// </summary>
    public static int CalcExp(int killCount, int order)
    {
        return killCount * 2 + Mathf.Max(0, 4 - order);
    }

    private void Start()
    {
        StateManager.CountDown.OnStart.Subscribe(_ => killPerOneGame.Value = 0);
        player.OnKillPlayer += _ => killPerOneGame.Value++;
        player.OnDead += () =>
        {
            if (StateManager.Instance.NowStateIs(StateManager.Game))
            {
                ConfirmPlayer();
            }
        };
        foreach (var enemy in GameRuleController.Instance.ActiveEnemies)
        {
            enemy.OnDead += () => OnAddPlayerName?.Invoke(enemy);
        }

        StateManager.Success.OnStart.Subscribe(_ => ConfirmPlayer());
        StateManager.LosePlayer.OnStart.Subscribe(_ => ConfirmPlayer());
    }

    /// <summary>
    /// In VS the player's place is one below the enemies still standing; in OverTime it is the
    /// player's rank by kills.
    /// </summary>
    private void ConfirmPlayer()
    {
        playerOrder = ClickObject.type == ClickObject.GameType.VS
            ? 1 + GameRuleController.Instance.ActiveEnemies.Count(enemy => !enemy.isDead)
            : GameObject.Find("UI").transform.Find("IngameUI").GetComponent<InGameUI>().playerRank.IndexOf(player) + 1;
        currentExp = CalcExp(player.killCount, playerOrder);
        Exp += currentExp;
        OnAddPlayerName?.Invoke(player);
    }
}
