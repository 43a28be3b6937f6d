/*
 * Drives the in-match overlay. It shows itself during CountDown and hides on Title, LosePlayer and
 * Success. On Matching it shows the countdown timer and rank panel only for the OverTime game
 * type. Start creates one name label per player and one direction guide per opponent, then binds
 * them to the player and the active enemies one frame after CountDown starts. Update counts the
 * timer down and re-sorts playerRank by kills to fill the rank panel. When time runs out it
 * switches to Success if the top entry is named Player, otherwise to LosePlayer.
 */
using DG.Tweening;
using HyperCasual;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// [ゲーム中UI]
/// </summary>
public class InGameUI : SingletonMonoBehaviour<InGameUI>
{
    /// <summary>
    /// [2Dカメラ]
    /// </summary>
    [SerializeField] Camera Camera = default;

    /// <summary>
    /// [参照プレハブ追従用ネーム]
    /// </summary>
    [SerializeField] NameAnchor nameAnchorPrefab = default;

    /// <summary>
    /// [敵方向ガイド]
    /// </summary>
    [SerializeField] DirectionGuide directionGuidePrefab = default;

    /// <summary>
    /// [プレイヤー]
    /// </summary>
    [SerializeField] BallHolderController player = default;

    /// <summary>
    /// [キル数%Num%文字表示テキスト]
    /// </summary>
    [SerializeField] Text scaleUpText = default;

    /// <summary>
    /// [キル数テキスト,]
    /// </summary>
    [SerializeField] Text killCountText = default;

    /// <summary>
    /// [時間計算]
    /// </summary>
    [SerializeField] Text TimeOver = default;

    /// <summary>
    ///  [順位UI]
    /// </summary>
    [SerializeField] GameObject ShowRank = default;

    /// <summary>
    /// [残りタイム]
    /// </summary>
    public float TimeCutDown = 120;

    /// <summary>
    /// [プレイヤー名List]
    /// </summary>
    List<NameAnchor> enemyNameList = new List<NameAnchor>();

    /// <summary>
    /// [プレイヤー方向ガイドList]
    /// </summary>
    List<DirectionGuide> dirGuideList = new List<DirectionGuide>();

    /// <summary>
    /// [キル数テキストのPosition]
    /// </summary>
    Vector3 scaleupTextDefPos = default;

    /// <summary>
    /// [プレイヤー情報List]
    /// </summary>
    public List<BallHolderController> playerRank = new List<BallHolderController>();

    private void Start()
    {
        // Hidden until CountDown starts. The scale-up text position is cached so each kill popup
        // can restart from it.
        gameObject.SetActive(false);

        scaleupTextDefPos = scaleUpText.transform.position;

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            if (ClickObject.type == ClickObject.GameType.OverTime)
            {
                TimeOver.gameObject.SetActive(true);
                // The timer and the ShowRank panel's grandparent are toggled together; Update only
                // ticks the timer while it is active.
                ShowRank.transform.parent.parent.gameObject.SetActive(true);
            }
            else
            {
                ShowRank.transform.parent.parent.gameObject.SetActive(false);
                TimeOver.gameObject.SetActive(false);
            }
        });

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });

        // Runs one frame after the CountDown start handler above has activated this object.
        StateManager.CountDown.OnStart
            .DelayFrame(1)
            .Subscribe(_ =>
        {
            // Label 0 belongs to the player, and labels 1 onward go to the enemies. Guide i-1
            // pairs with label i because the player has no guide. More active enemies than
            // PlayerNum - 1 would index past both lists.
            var i = 0;
            //プレイヤーにカメラを登録
            enemyNameList[i].Camera = Camera;
            enemyNameList[i++].SetPlayer(player);

            foreach (var enemy in GameRuleController.Instance.ActiveEnemies)
            {
                enemyNameList[i].SetPlayer(enemy);
                dirGuideList[i - 1].Init(enemy, Random.ColorHSV());
                i++;
            }

            playerRank.Clear();

            // Ranks are built from the player's siblings starting at child index 2, so the first
            // two children of that parent are left out of the ranking.
            for (int k = 2; k < player.transform.parent.transform.childCount; k++)
            {
                playerRank.Add(player.transform.parent.transform.GetChild(k).GetComponent<BallHolderController>());
            }


            // Each rank row's Name and score texts are cleared before the new round.
            for (int a = 0; a < ShowRank.transform.childCount; a++)
            {
                ShowRank.transform.GetChild(a).transform.Find("Name").GetComponent<Text>().text = string.Empty;
                ShowRank.transform.GetChild(a).transform.Find("score").GetComponent<Text>().text = string.Empty;
            }

            // Resets the player's kill total for the new round.
            player.KillCountSum = 0;
        });

        StateManager.CountDown.OnFixedUpdate.Subscribe(_ =>
        {
            foreach (var guide in dirGuideList)
            {
                guide.UpdatePosition();
            }
        });

        StateManager.Game.OnFixedUpdate.Subscribe(_ =>
        {
            foreach (var guide in dirGuideList)
            {
                guide.UpdatePosition();
            }
        });

        StateManager.LosePlayer.OnStart.Subscribe(_ => gameObject.SetActive(false));
        StateManager.Success.OnStart.Subscribe(_ => gameObject.SetActive(false));

        // These lists are sized once here, with PlayerNum labels and PlayerNum - 1 guides. The
        // CountDown handler reuses them every round.
        for (var i = 0; i < GameRuleController.Instance.PlayerNum; i++)
        {
            var anchor = Instantiate(nameAnchorPrefab, transform);
            anchor.Camera = Camera;
            enemyNameList.Add(anchor);
        }

        for (var i = 0; i < GameRuleController.Instance.PlayerNum - 1; i++)
        {
            var guide = Instantiate(directionGuidePrefab, transform);
            guide.camera = Camera;
            dirGuideList.Add(guide);
        }


        // The popup shows count + 1, so a callback with count 2 displays "+3". It rises 30 units
        // over 0.2 s, then hides and returns to its start after a further second.
        player.OnKillPlayer += (count) =>
        {
            scaleUpText.transform.position = scaleupTextDefPos;
            scaleUpText.gameObject.SetActive(true);
            scaleUpText.text = $"+{count + 1}";
            scaleUpText.transform.DOMoveY(scaleupTextDefPos.y + 30, 0.2f)
                .SetEase(Ease.OutExpo).
                OnComplete(() =>
                {
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        scaleUpText.transform.position = scaleupTextDefPos;
                        scaleUpText.gameObject.SetActive(false);
                    });
                });
        };

        ScoreManager.Instance.OnUpdateKillPerOneGame.Subscribe(count =>
        {
            killCountText.text = $"击杀:{count}";
        });
    }

    private void Update()
    {
        if (TimeOver.gameObject.activeSelf)
        {
            // Adding 1 to TimeCutDown makes the display round up. At 59.3 seconds left it computes
            // 60.3, which gives 1 minute and 0 seconds, shown as "01:00". A "0" is always prefixed
            // to the minutes, so only single-digit minutes fit the two-digit form.
            TimeCutDown -= Time.deltaTime;
            //00:00形式にする
            if ((int)((TimeCutDown + 1) % 60) < 10)
            {
                TimeOver.text = "0" + ((int)((TimeCutDown + 1) / 60)).ToString() + ":0" + ((int)((TimeCutDown + 1) % 60)).ToString();
            }
            else
            {
                TimeOver.text = "0" + ((int)((TimeCutDown + 1) / 60)).ToString() + ":" + ((int)((TimeCutDown + 1) % 60)).ToString();
            }

            //順位更新
            playerRank.Sort(new ComparePersonByKillCount());
            // The first three rows show the top three by kills. The fourth row (child 3) shows the
            // player's own place, labelled with i + 1, only when the player is outside the top
            // three, and the panel height grows from 120 to 150 for it. playerRank needs at least
            // as many entries as ShowRank has children.
            for (int i = 0; i < ShowRank.transform.childCount; i++)
            {
                if (i < 3)
                {
                    ShowRank.transform.GetChild(i).transform.Find("Name").GetComponent<Text>().text = playerRank[i].PlayerName;
                    ShowRank.transform.GetChild(i).transform.Find("score").GetComponent<Text>().text = playerRank[i].KillCountSum.ToString();

                    if (playerRank[i].gameObject.name == "Player")
                    {
                        ShowRank.transform.parent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 120);
                    }
                }
                else
                {
                    if (playerRank[i].gameObject.name == "Player")
                    {
                        ShowRank.transform.GetChild(3).transform.Find("PaiMing").GetComponent<Text>().text = "第" + (i + 1).ToString();
                        ShowRank.transform.GetChild(3).transform.Find("Name").GetComponent<Text>().text = playerRank[i].PlayerName;
                        ShowRank.transform.GetChild(3).transform.Find("score").GetComponent<Text>().text = playerRank[i].KillCountSum.ToString();
                        ShowRank.transform.parent.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 150);
                    }
                }
            }
        }

        // Once time reaches zero it is clamped and the timer is hidden. The final sort decides the
        // result: Player at index 0 means Success, anything else means LosePlayer.
        if (TimeCutDown <= 0)
        {
            TimeCutDown = 0;
            TimeOver.text = "00:00";
            TimeOver.gameObject.SetActive(false);

            //順位を求める
            playerRank.Sort(new ComparePersonByKillCount());

            if (playerRank[0].name == "Player")
            {
                //成功
                StateManager.Instance.ShiftTo(StateManager.Success);
            }
            else
            {
                //失敗
                StateManager.Instance.ShiftTo(StateManager.LosePlayer);
            }
        }
    }
    public class ComparePersonByKillCount : IComparer<BallHolderController>
    {

        /// <summary>
        /// Null entries sort before any controller. Otherwise a higher KillCountSum comes first,
        /// and ties return 0, so List.Sort leaves the order of tied entries unspecified.
        /// </summary>
        public int Compare(BallHolderController x, BallHolderController y)
        {

            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            // キル数でのソート(降順)
            if (x.KillCountSum < y.KillCountSum)
            {
                return 1;
            }
            else if (x.KillCountSum > y.KillCountSum)
            {
                return -1;
            }

            return 0;
        }
    }
}
