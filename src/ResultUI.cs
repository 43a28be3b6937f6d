/*
 * Builds and plays the end-of-round result screen. Start creates one rank row per player and hides
 * the screen, then subscribes to the result state. OnStart (one frame later) picks the layout,
 * fills header, experience and kill texts, fills the rows, shows the screen and starts the button
 * and star animations. OnEnd hides everything and resets the rows, and OnUpdate spins the roulette
 * icon. Rows are filled bottom-up through confirmedTopOrder, which counts down from the player
 * count: in VS it follows ScoreManager's OnAddPlayerName event, and otherwise it reads the in-game
 * UI's playerRank list when the result starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ResultUI : MonoBehaviour
{
    [SerializeField] BallHolderController player;
    [SerializeField] GameObject UIforTop;
    [SerializeField] GameObject UIforUnder2;
    [SerializeField] Transform orderListBase;
    [SerializeField] Order orderItemPrefab;

    [SerializeField] Image OrderHeaderBase;
    [SerializeField] Text OrderHeaderText;
    [SerializeField] Text ExpText;
    [SerializeField] Text KillCount;
    [SerializeField] Text PlayerKillerName;

    [SerializeField] Sprite HeaderImageTop3;
    [SerializeField] Sprite HeaderImageUnder4;

    [SerializeField] StarAnimation ExpStarPrefab;

    [SerializeField] Button RewardRouletteButton;
    [SerializeField] Button ContinueButton;
    [SerializeField] Transform RouletteButotnIcon;
    [SerializeField] Color[] orderColor;

    private List<Order> orders = new List<Order>();
    private Order playersElement;
    private int confirmedTopOrder = 0;
    private bool watchReward = false;
    public ClickObject cs;
    /// <summary>
    /// True when the setting is on and the player did not place first; for example, second place
    /// with the setting enabled shows UIforUnder2.
    /// </summary>
    private bool isKillCamMode
    {
        get
        {
            return SettingManager.Instance.EnableKillCameraResult &&
                   ScoreManager.Instance.playerOrder >= 2;
        }
    }

    private void Start()
    {
        for (int i = 0; i < GameRuleController.Instance.PlayerNum; i++)
        {
            var order = Instantiate(orderItemPrefab, orderListBase);
            orders.Add(order);
            // Ranks 1 to 4 take orderColor[0..3], and every later row reuses index 3, so
            // orderColor needs at least four entries once there are four or more players.
            order.SetOrder(i + 1, orderColor[Mathf.Min(i, 3)]);
        }

        gameObject.SetActive(false);
        // Starts at PlayerNum, so the first SetComfirmedOrderData decrement targets the last row.
        confirmedTopOrder = GameRuleController.Instance.PlayerNum;
        RewardRouletteButton.gameObject.SetActive(false);
        ContinueButton.gameObject.SetActive(false);

        StateManager.Result.OnStart.DelayFrame(1).Subscribe(_ =>
        {
            transform.parent.GetComponent<ClickObject>().IsVideo();
            GameObject.Find("UI").transform.Find("IngameUI").GetComponent<InGameUI>().TimeCutDown = 120f;
            
            if (ClickObject.type == ClickObject.GameType.VS)
            {
                bool isKillCam = isKillCamMode;
                UIforTop.SetActive(!isKillCam);
                UIforUnder2.SetActive(isKillCam);
                socreExp.text = "经验";
            }
            else
            {
                socreExp.text = "击杀";
                UIforTop.SetActive(true);
                UIforUnder2.SetActive(false);
            }
           
            SetHeaderImage();
            gameObject.SetActive(true);
            StartCoroutine(ShowButtonAnimation());
            StartCoroutine(CollectingStarsAnimation());
            ExpText.text = string.Format("+{0}", ScoreManager.Instance.currentExp);
            if (ClickObject.type == ClickObject.GameType.VS)
            {
                KillCount.text = string.Format("击杀 : {0}", ScoreManager.Instance.KillPerOneGame);
                PlayerKillerName.text = player.lastBlowPlayer != null ? string.Format("击杀者: {0}", player.lastBlowPlayer.PlayerName) : string.Empty;
            }
            else
            {
                // Walks playerRank from last to first. Each call decrements the counter, so
                // playerRank[i] lands in row i and the rows mirror the list order.
                for (int i = GameRuleController.Instance.PlayerNum-1;i >= 0 ; i--)
                {
                    SetComfirmedOrderData(transform.parent.transform.Find("IngameUI").GetComponent<InGameUI>().playerRank[i]);

                    if (transform.parent.transform.Find("IngameUI").GetComponent<InGameUI>().playerRank[i].PlayerName ==
                        player.PlayerName)
                    {
                        // After the call, confirmedTopOrder points at the row just filled, so that
                        // row is marked as the player's.
                        playersElement = orders[confirmedTopOrder];
                        orders[confirmedTopOrder].SetIsPlayer();
                    }
                }
            }

            // Raising the static flag makes the next Update save lives and call OnIntersClick.
            gameover = true;
        });

        StateManager.Result.OnEnd.Subscribe(_ =>
        {
            watchReward = false;
            gameObject.SetActive(false);
            RewardRouletteButton.gameObject.SetActive(false);
            ContinueButton.gameObject.SetActive(false);
            // Resets the counter so the next round fills rows from the bottom again.
            confirmedTopOrder = GameRuleController.Instance.PlayerNum;
            foreach (var item in orders)
            {
                item.Reset();
            }

            if (ClickObject.type != ClickObject.GameType.VS)
            {
                for (int i = 0 ; i < transform.parent.transform.Find("IngameUI").GetComponent<InGameUI>().playerRank.Count; i++)
                {
                    // Restores the scale of the in-game rank entries for the next round.
                    transform.parent.transform.Find("IngameUI").GetComponent<InGameUI>().playerRank[i].transform.localScale = Vector3.one;
                }
    
            }

        });

        // In VS, each announced player fills the next row upward, so the first player announced
        // gets the bottom row, that is, last place.
        ScoreManager.Instance.OnAddPlayerName += player =>
        {
            if (ClickObject.type == ClickObject.GameType.VS)
            {
                SetComfirmedOrderData(player);
                if (player.PlayerName ==
                    this.player.PlayerName)
                {
                    playersElement = orders[confirmedTopOrder];
                    playersElement.SetIsPlayer();
                }
            }
        };
        StateManager.Result.OnUpdate.Subscribe(_ =>
        {
            RouletteButotnIcon.Rotate(0, 0, 180 * Time.deltaTime);

        });
        foreach (var item in orders)
        {
            item.Reset();
        }
    }

    public static bool gameover = true;
    /// <summary>
    /// Static and incremented on each use, so successive calls receive "0", "1", "2" and so on.
    /// </summary>
    private static int Index = 0;
    public Text socreExp;
    private void Update()
    {

        if (gameover)
        {

            // The life count is stored under "Life" before it is zeroed on the controller.
            PlayerPrefs.SetInt("Life",player.LifeCount);
            player.LifeCount = 0;
            gameover = false;
            cs.OnIntersClick((Index++).ToString());
            
        }

    }


    IEnumerator ShowButtonAnimation()
    {
        yield return new WaitForSeconds(1.7f);
        // Timeline: at 1.7 s the roulette button pops in with OutBack, but only when
        // ClickObject.hasaVedio is set; at 2.3 s the continue button scales in.
        RewardRouletteButton.gameObject.SetActive(ClickObject.hasaVedio);
        RewardRouletteButton.transform.localScale = Vector3.zero;
        RewardRouletteButton.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.6f);
        ContinueButton.transform.localScale = Vector3.zero;
        ContinueButton.transform.DOScale(Vector3.one, 0.4f);
        ContinueButton.gameObject.SetActive(true);
    }

    void SetComfirmedOrderData(BallHolderController player)
    {
        confirmedTopOrder--;
        // Once every row is filled, the counter goes negative and further calls are ignored. The
        // row index + 1 is the displayed rank.
        if (confirmedTopOrder < 0) return;
        var playerOrder = orders[confirmedTopOrder];
        playerOrder.SetName(player.PlayerName);
        playerOrder.SetIcon(player.Rank);
        if (ClickObject.type == ClickObject.GameType.VS)
        {
            // VS rows show experience computed from kills and rank, while other modes show the
            // kill total.
            playerOrder.SetExp(ScoreManager.CalcExp(player.killCount, confirmedTopOrder + 1));
        }
        else
        {
            ScoreManager.CalcExp(player.killCount, confirmedTopOrder + 1);

            playerOrder.SetExp(player.KillCountSum);
        }
    }

    void SetHeaderImage()
    {
        int order = ScoreManager.Instance.playerOrder;
        OrderHeaderText.text = NumToOrderText(order);
        // The clamp maps order 1 to color 0 and order 5 to color 3. Orders of 4 and higher also
        // switch to the Under4 header sprite.
        OrderHeaderBase.color = orderColor[Mathf.Clamp(order - 1, 0, 3)];
        OrderHeaderBase.sprite = order >= 4 ? HeaderImageUnder4 : HeaderImageTop3;
    }

    void backToTitle()
    {
        StateManager.Instance.ShiftTo(StateManager.Back);
    }

    IEnumerator CollectingStarsAnimation()
    {
        yield return new WaitForSeconds(0.6f);
        var star = Instantiate(ExpStarPrefab, transform);
        star.gameObject.SetActive(true);
        // The star starts at ExpText in kill-cam mode, or otherwise at the player's row star
        // offset by the list's position. In that case playersElement must already be assigned when
        // the 0.6 s wait ends.
        var startPos = isKillCamMode
                           ? ExpText.transform.localPosition
                           : playersElement.StarPos +
                             orderListBase.localPosition;
        Vector3 goalPos = RankGauge.Instance.transform.localPosition;
        // One star is always sent, plus currentExp − 1 extras, clamped to 0–30: currentExp 10
        // gives 9 extras, and 1 or less gives none.
        var starNum = Mathf.Clamp(ScoreManager.Instance.currentExp -1, 0, 30 );
        star.PlayLocal(startPos, goalPos);
        // Only the first star refreshes the rank gauge when it finishes.
        star.OnComplete += () => { RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp); };
        StartCoroutine(AddExternalStar(starNum, startPos, goalPos));
    }

    /// <summary>
    /// Spawns one extra star per frame until the count runs out.
    /// </summary>
    IEnumerator AddExternalStar(int count, Vector3 start, Vector3 goal)
    {
        while (count > 0)
        {
            count--;
            var star = Instantiate(ExpStarPrefab, transform);
            star.gameObject.SetActive(true);
            star.PlayLocal(start, goal);
            yield return null;
        }
    }

    public static string NumToOrderText(int order)
    {
        switch (order)
        {
            case 1:
                return "第1";
            case 2:
                return "第2";
            case 3:
                return "第3";
            default:
                // Any other value, including 0 or a negative number, uses the same pattern as the
                // explicit cases.
                return string.Format("第{0}", order);
        }
    }


    public void OnClickContinueButton()
    {


        // Shows the roulette button again before leaving for the state given by StateManager.Back.
        RewardRouletteButton.gameObject.SetActive(true);
        backToTitle();
    }


    public void OnClickDoubleExpButton()
    {
        // Marks that a reward was requested and starts the roulette through the shared
        // ClickObject.
        watchReward = true;

        cs.RouletteStart();
    }
}
