using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Script;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as Unity would load it: the objects and names the scripts look
/// up, their serialized fields and the buttons' listeners. Every root is built inactive and woken
/// at the end, so that Awake sees its fields set.
/// </summary>
public class GameScene
{
    public static readonly string[] EnemyNames = { "Yuki", "Kaze", "Hana", "Sora" };

    private readonly List<GameObject> roots = new List<GameObject>();
    public BallHolderController Player;
    public List<BallHolderController> Enemies = new List<BallHolderController>();
    public InGameUI InGameUI;
    public ResultUI ResultUI;

    public static GameScene Build()
    {
        var scene = new GameScene();
        scene.Create();
        // Prefabs stay under their inactive holder.
        foreach (var root in scene.roots.Skip(1))
        {
            root.SetActive(true);
        }

        return scene;
    }

    /// <summary>
    /// The states by name, for the host to report.
    /// </summary>
    public static IEnumerable<(string name, StateManager.State state)> States()
    {
        return typeof(StateManager).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Select(property => (property.Name, (StateManager.State)property.GetValue(null)));
    }

    private void Create()
    {
        Sprite blank = new Sprite { name = "Blank" };
        var prefabs = Node("Prefabs");
        var managers = Node("Managers");
        var stateManager = managers.AddComponent<StateManager>();
        var scoreManager = managers.AddComponent<ScoreManager>();
        var rules = managers.AddComponent<GameRuleController>();
        var settings = managers.AddComponent<SettingManager>();

        var snowBall = Node("SnowBall", prefabs.transform, typeof(Rigidbody), typeof(SphereCollider)).AddComponent<SnowBall>();
        Node("PoolManager").AddComponent<PoolManager>()
            .Set("snowBallPrefab", snowBall)
            .Set("blowEffectPrefab", Node("BlowEffect", prefabs.transform).AddComponent<BlowEffect>());

        // The holders' parent keeps the field and the dead area before the holders.
        var world = Node("World");
        var field = Node("Field", world.transform).AddComponent<BoxCollider>();
        field.size = new Vector3(16, 1, 16);
        field.center = new Vector3(0, -0.5f, 0);
        field.gameObject.layer = LayerMask.NameToLayer("FieldCollider");
        var deadArea = Node("DeadArea", world.transform).AddComponent<BoxCollider>();
        deadArea.isTrigger = true;
        deadArea.size = new Vector3(200, 4, 200);
        deadArea.transform.localPosition = new Vector3(0, -8, 0);
        deadArea.gameObject.tag = "DeadArea";
        Player = Holder("Player", world.transform, typeof(SwipeController), 0.05f);
        Player.gameObject.AddComponent<InputDirector>().Set("target", Player.transform).Set("input", Player.GetComponent<SwipeController>());
        for (var i = 0; i < EnemyNames.Length; i++)
        {
            var enemy = Holder("Enemy" + (i + 1), world.transform, typeof(AIInputWrapper), 0.04f);
            enemy.gameObject.SetActive(false);
            Enemies.Add(enemy);
        }

        var props = Node("Props");
        foreach (var position in new[] { new Vector3(3, 0.2f, 3), new Vector3(-3, 0.2f, -2), new Vector3(2, 0.2f, -4) })
        {
            var prop = Node("Prop", props.transform, typeof(BoxCollider), typeof(Rigidbody));
            prop.tag = "Prop";
            prop.transform.localPosition = position;
            prop.transform.localScale = Vector3.one * 0.4f;
            prop.GetComponent<Rigidbody>().isKinematic = true;
        }

        rules.Set("player", Player).Set("enemies", Enemies).Set("enemyNames", EnemyNames);
        scoreManager.Set("player", Player);

        var cameraObject = Node("Main Camera");
        var camera = cameraObject.AddComponent<Camera>();
        var rig = cameraObject.AddComponent<CameraRig>().Set("Target", Player.transform).Set("ratioBySize", 0.5f);
        cameraObject.AddComponent<CameraState>().Set("Player", Player).Set("camera", camera).Set("cameraRig", rig)
            .Set("InTitleSetting", CameraSetting(new Vector3(0, 6, -6), new Vector3(45, 0, 0), 40))
            .Set("InGameSetting", CameraSetting(new Vector3(0, 10, -10), new Vector3(45, 0, 0), 60));

        var ui = Node("UI");
        var titleUI = Node("TitleUI", ui.transform);
        var rouletteUI = Node("RouletteUI", ui.transform).AddComponent<RouletteUI>();
        ui.AddComponent<ClickObject>().Set("titleUI", titleUI)
            .Set("vsButton", Button("VSButton", titleUI.transform, "VS"))
            .Set("overTimeButton", Button("OverTimeButton", titleUI.transform, "OverTime"))
            .Set("rouletteUI", rouletteUI);

        var part = Node("RoulettePart", prefabs.transform).AddComponent<RoulettePart>();
        part.Set("Base", Node("Base", part.transform).AddComponent<Image>())
            .Set("message", Label("Message", part.transform))
            .Set("icon", Node("Icon", part.transform).AddComponent<Image>())
            .Set("subText", Label("SubText", part.transform));
        rouletteUI.Set("partPrefab", part)
            .Set("wheel", Node("Wheel", rouletteUI.transform).transform)
            .Set("rewardText", Label("RewardText", rouletteUI.transform))
            .Set("rewards", new[] { Reward(0.4f, "+10"), Reward(0.3f, "+20"), Reward(0.2f, "+50"), Reward(0.1f, "+100") });

        var tabs = Node("Settings", ui.transform).AddComponent<ButtonTabController>();
        tabs.Set("buttons", new List<EffectButtonToggle> { Tab("KillCamOn", tabs.transform), Tab("KillCamOff", tabs.transform) });
        settings.Set("killCameraTabs", tabs);

        InGameUI = IngameUI(ui.transform, prefabs.transform, camera);
        ResultUI = Result(ui.transform, prefabs.transform, blank, ui.GetComponent<ClickObject>());
        Node("SuccessUI", ui.transform).SetActive(false);
    }

    private GameObject Node(string name, Transform parent = null, params Type[] components)
    {
        var node = new GameObject(name);
        if (parent == null)
        {
            node.SetActive(false);
            roots.Add(node);
        }
        else
        {
            node.transform.SetParent(parent, false);
        }

        foreach (var component in components)
        {
            node.AddComponent(component);
        }

        return node;
    }

    private Text Label(string name, Transform parent, string text = "")
    {
        var label = Node(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private Button Button(string name, Transform parent, string text)
    {
        var button = Node(name, parent).AddComponent<Button>();
        Label("Label", button.transform, text);
        return button;
    }

    private EffectButtonToggle Tab(string name, Transform parent)
    {
        var tab = Node(name, parent).AddComponent<EffectButtonToggle>();
        Label("Label", tab.transform, name);
        return tab.Set("selectedContents", Label("Selected", tab.transform, "*").gameObject);
    }

    private BallHolderController Holder(string name, Transform parent, Type input, float moveSensitivity)
    {
        var holder = Node(name, parent, typeof(Rigidbody), typeof(SphereCollider), input, typeof(PositionConstraint));
        holder.tag = "Player";
        holder.GetComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
        var body = holder.GetComponent<Rigidbody>();
        body.mass = 100;
        body.drag = 1.5f;
        var holdPos = Node("SnowBallHoldPos", holder.transform);
        holdPos.transform.localPosition = new Vector3(0, 0.5f, 0.9f);
        var arm = Node("RescueArm", holder.transform, typeof(Animator)).AddComponent<RescueArm>()
            .Set("playerConstraint", holder.GetComponent<PositionConstraint>());
        arm.Set("animator", arm.GetComponent<Animator>())
            .Set("arm1", Node("Arm1", arm.transform).transform)
            .Set("arm2", Node("Arm2", arm.transform).transform);
        return holder.AddComponent<BallHolderController>()
            .Set("snowBallHoldPos", holdPos)
            .Set("MoveSensitivity", moveSensitivity)
            .Set("RotateSensitivity", 0.3f)
            .Set("input", holder.GetComponent(input))
            .Set("RescueObject", arm);
    }

    private static object CameraSetting(Vector3 position, Vector3 rotation, float fieldOfView)
    {
        var setting = Activator.CreateInstance(typeof(CameraState).GetNestedType("CameraSetting", BindingFlags.NonPublic), true);
        return setting.Set("position", position).Set("rotation", rotation).Set("FieldOfView", fieldOfView);
    }

    private static RouletteUI.RewardData Reward(float probability, string text)
    {
        return new RouletteUI.RewardData { probability = probability, text = text, subText = "EXP", baseColor = Color.white, textColor = Color.white };
    }

    private InGameUI IngameUI(Transform ui, Transform prefabs, Camera camera)
    {
        var ingame = Node("IngameUI", ui).AddComponent<InGameUI>();
        var nameAnchor = Node("NameAnchor", prefabs).AddComponent<NameAnchor>();
        nameAnchor.Set("nameText", nameAnchor.gameObject.AddComponent<Text>());
        var guide = Node("DirectionGuide", prefabs, typeof(Image)).AddComponent<DirectionGuide>();
        var scaleUp = Label("ScaleUp", ingame.transform);
        scaleUp.gameObject.SetActive(false);

        // The leaderboard: its panel sits two levels above the rows.
        var panel = new GameObject("RankPanel", typeof(RectTransform));
        panel.transform.SetParent(ingame.transform, false);
        var showRank = Node("ShowRank", Node("RankFrame", panel.transform).transform);
        // One row a holder; the panel shows the top three and the player's own row below them.
        for (var i = 0; i < EnemyNames.Length + 1; i++)
        {
            var row = Node("Row" + (i + 1), showRank.transform);
            Label("PaiMing", row.transform, i < 3 ? "第" + (i + 1) : "");
            Label("Name", row.transform);
            Label("score", row.transform);
        }

        return ingame.Set("Camera", camera)
            .Set("nameAnchorPrefab", nameAnchor)
            .Set("directionGuidePrefab", guide)
            .Set("player", Player)
            .Set("scaleUpText", scaleUp)
            .Set("killCountText", Label("KillCount", ingame.transform))
            .Set("TimeOver", Label("Timer", ingame.transform))
            .Set("ShowRank", showRank);
    }

    private ResultUI Result(Transform ui, Transform prefabs, Sprite blank, ClickObject clickObject)
    {
        var result = Node("ResultUI", ui).AddComponent<ResultUI>();
        var order = Node("Order", prefabs, typeof(Image)).AddComponent<Order>();
        order.Set("background", order.GetComponent<Image>())
            .Set("orderText", Label("OrderText", order.transform))
            .Set("nameText", Label("Name", order.transform))
            .Set("expText", Label("Exp", order.transform))
            .Set("icon", Node("Icon", order.transform).AddComponent<Image>())
            .Set("rankIcons", new[] { blank })
            .Set("playerMark", Label("PlayerMark", order.transform, "<").gameObject);
        var star = Node("ExpStar", prefabs).AddComponent<StarAnimation>();
        star.gameObject.SetActive(false);
        var forTop = Node("ForTop", result.transform);
        var forUnder2 = Node("ForUnder2", result.transform);
        var header = Node("Header", result.transform).AddComponent<Image>();
        var reward = Button("RewardButton", result.transform, "Roulette");
        var next = Button("ContinueButton", result.transform, "Continue");
        var gauge = Node("RankGauge", result.transform).AddComponent<RankGauge>();
        gauge.Set("gauge", gauge.gameObject.AddComponent<Image>()).Set("expText", Label("RankExp", gauge.transform));
        reward.onClick.AddListener(result.OnClickDoubleExpButton);
        next.onClick.AddListener(result.OnClickContinueButton);
        result.cs = clickObject;
        result.socreExp = Label("ScoreLabel", result.transform);
        return result.Set("player", Player)
            .Set("UIforTop", forTop)
            .Set("UIforUnder2", forUnder2)
            .Set("orderListBase", Node("OrderList", forTop.transform).transform)
            .Set("orderItemPrefab", order)
            .Set("OrderHeaderBase", header)
            .Set("OrderHeaderText", Label("HeaderText", header.transform))
            .Set("ExpText", Label("ExpText", result.transform))
            .Set("KillCount", Label("KillCount", result.transform))
            .Set("PlayerKillerName", Label("KillerName", forUnder2.transform))
            .Set("HeaderImageTop3", blank)
            .Set("HeaderImageUnder4", new Sprite { name = "Under4" })
            .Set("ExpStarPrefab", star)
            .Set("RewardRouletteButton", reward)
            .Set("ContinueButton", next)
            .Set("RouletteButotnIcon", Node("RouletteIcon", reward.transform).transform)
            .Set("orderColor", new[] { new Color(1, 0.8f, 0), new Color(0.8f, 0.8f, 0.8f), new Color(0.8f, 0.5f, 0.2f), new Color(0.5f, 0.5f, 0.5f) });
    }

    /// <summary>
    /// Presses the active, interactable button of that name.
    /// </summary>
    public bool Click(string name)
    {
        var button = roots.SelectMany(Descendants).Select(t => t.GetComponent<Button>())
            .FirstOrDefault(b => b != null && b.name == name && b.isActiveAndEnabled && b.interactable);
        button?.onClick.Invoke();
        return button != null;
    }

    /// <summary>
    /// The texts on screen, in the order of the scene.
    /// </summary>
    public string ScreenTexts()
    {
        return string.Join(" | ", roots.Skip(1).SelectMany(Descendants)
            .Select(t => t.GetComponent<Text>())
            .Where(text => text != null && text.isActiveAndEnabled && text.text != "")
            .Select(text => text.name + ": " + text.text));
    }

    private static IEnumerable<Transform> Descendants(GameObject root)
    {
        var stack = new Stack<Transform>(new[] { root.transform });
        while (stack.Count > 0)
        {
            var node = stack.Pop();
            yield return node;
            for (var i = node.childCount - 1; i >= 0; i--)
            {
                stack.Push(node.GetChild(i));
            }
        }
    }
}
