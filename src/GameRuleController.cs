using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

/// <summary>
/// The match's rules and flow: Matching names and places the holders, CountDown leads to Game,
/// and the living holders are driven while the game runs. In VS the player's death ends the match
/// in Result and the last enemy's death in Success; Success and LosePlayer lead on to Result, and
/// Back to Title.
/// </summary>
public class GameRuleController : SingletonMonoBehaviour<GameRuleController>
{
    [SerializeField] private BallHolderController player;
    [SerializeField] private List<BallHolderController> enemies;
    [SerializeField] private string playerName = "You";
    [SerializeField] private string[] enemyNames;
    [SerializeField] private float placeRadius = 6f;
    [SerializeField] private float matchingTime = 1f;
    [SerializeField] private float countDownTime = 3f;
    [SerializeField] private float resultDelay = 2f;

    public int PlayerNum => enemies.Count + 1;
    public List<BallHolderController> ActiveEnemies => enemies;

    private void Start()
    {
        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            // The player stands in the centre and the enemies around it; a first match starts
            // with one life.
            player.PlayerName = playerName;
            player.LifeCount = PlayerPrefs.GetInt("Life", 1);
            for (var i = 0; i < enemies.Count; i++)
            {
                enemies[i].PlayerName = enemyNames[i % enemyNames.Length];
                enemies[i].initAttitude();
                enemies[i].transform.position = Quaternion.Euler(0, 360f * (i + 1) / PlayerNum, 0) * Vector3.forward * placeRadius;
                enemies[i].gameObject.SetActive(true);
            }

            player.initAttitude();
            foreach (var holder in enemies.Append(player))
            {
                holder.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }

            DOVirtual.DelayedCall(matchingTime, () => StateManager.Instance.ShiftTo(StateManager.CountDown));
        });
        StateManager.CountDown.OnStart.Subscribe(_ =>
            DOVirtual.DelayedCall(countDownTime, () => StateManager.Instance.ShiftTo(StateManager.Game)));
        StateManager.Game.OnFixedUpdate.Subscribe(_ =>
        {
            foreach (var holder in enemies.Append(player).Where(holder => !holder.isDead))
            {
                holder._FixedUpdate();
            }
        });

        player.OnDead += () => EndGame(StateManager.Result);
        foreach (var enemy in enemies)
        {
            enemy.OnDead += () =>
            {
                if (enemies.TrueForAll(e => e.isDead))
                {
                    EndGame(StateManager.Success);
                }
            };
        }

        StateManager.Success.OnStart.Subscribe(_ => ShowResultLater());
        StateManager.LosePlayer.OnStart.Subscribe(_ => ShowResultLater());
        StateManager.Back.OnStart.DelayFrame(1).Subscribe(_ => StateManager.Instance.ShiftTo(StateManager.Title));
    }

    private void EndGame(StateManager.State state)
    {
        if (StateManager.Instance.NowStateIs(StateManager.Game))
        {
            StateManager.Instance.ShiftTo(state);
        }
    }

    private void ShowResultLater()
    {
        DOVirtual.DelayedCall(resultDelay, () => StateManager.Instance.ShiftTo(StateManager.Result));
    }
}
