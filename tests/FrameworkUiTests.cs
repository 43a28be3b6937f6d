/*
 * Exercises UI pieces whose private fields are filled by name through Set. It covers RateStar's
 * events and scale pulse, RestoreButton's platform check and its click through PurchaseManager, a
 * grid that rescales cells to fill its rect, and ComponentPool renting and reuse. Tests that
 * switch Application.platform set it back to LinuxPlayer before they finish.
 */
using System.Collections.Generic;
using HyperCasual.Store.Purchase;
using HyperCasual.Store.Rate;
using HyperCasual.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameworkUiTests : SceneTest
{
    /// <summary>
    /// Records each EnableButton argument in order, so the test can see what PurchaseManager did to
    /// other buttons during a restore.
    /// </summary>
    private class RecordingButton : IPurchaseButton
    {
        public readonly List<bool> enabled = new List<bool>();
        public void UpdateButton() { }
        public void EnableButton(bool enable) => enabled.Add(enable);
    }

    [Fact]
    public void RateStarPassesItsIndexToEachEvent()
    {
        // The star's index is 3, and each event below should receive that value.
        var star = new GameObject("Star").AddComponent<RateStar>().Set("index", 3);
        var calls = new List<string>();
        // Each of the four pointer events gets its own listener that tags the call with the
        // event's name, so the expected list checks both the order and the index passed.
        foreach (var name in new[] { "onPointerDown", "onPointerEnter", "onPointerExit", "onPointerUp" })
        {
            var pointerEvent = new RateStar.RateStarEvent();
            pointerEvent.AddListener(index => calls.Add(name + index));
            star.Set(name, pointerEvent);
        }

        // The handlers get null event data, so the 3 in the output can only come from the star's
        // own index.
        star.OnPointerDown(null);
        star.OnPointerEnter(null);
        star.OnPointerExit(null);
        star.OnPointerUp(null);
        Assert.Equal(new[] { "onPointerDown3", "onPointerEnter3", "onPointerExit3", "onPointerUp3" }, calls);
    }

    [Fact]
    public void RateStarActivatePulsesAndSettlesAtScaleOne()
    {
        var star = new GameObject("Star").AddComponent<RateStar>().Set("sprite", new GameObject("Image").AddComponent<Image>());
        star.Activate(new Sprite(), Color.white);

        // A quarter-second in, the scale is mid-pulse between 1.01 and 1.05; half a second later
        // it has settled at exactly one.
        Host.Run(0.25f);
        Assert.InRange(star.transform.localScale.x, 1.01f, 1.05f);
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, star.transform.localScale);
    }

    [Fact]
    public void RestoreButtonIsDeactivatedWithoutRestoreOnThePlatform()
    {
        var restore = new GameObject("Restore").AddComponent<RestoreButton>();

        // On the default platform the button deactivates itself as soon as it is added.
        Assert.False(restore.gameObject.activeSelf);
    }

    [Fact]
    public void RestoreClickGoesThroughPurchaseManagerAndUnlocksOnTheAnswer()
    {
        // On the iPhone player the restore button stays active; the platform is put back before
        // the assertions.
        Application.platform = RuntimePlatform.IPhonePlayer;
        var restore = new GameObject("Restore").AddComponent<RestoreButton>();
        var other = new RecordingButton();
        PurchaseManager.Instance.AddButton(other);
        Host.Step();
        restore.GetComponent<Button>().onClick.Invoke();
        PurchaseManager.Instance.RemoveButton(other);
        Application.platform = RuntimePlatform.LinuxPlayer;

        // The recorded false then true shows that the click disabled the other button and the
        // answer enabled it again, leaving the restore button interactable.
        Assert.Equal(new[] { false, true }, other.enabled);
        Assert.True(restore.GetComponent<Button>().interactable);
    }

    [Fact]
    public void GridFitsCellsToColumnsOrRowsKeepingTheAspect()
    {
        var grid = new GameObject("Grid", typeof(RectTransform)).AddComponent<ResizedGridLayoutGroup>();
        ((RectTransform)grid.transform).sizeDelta = new Vector2(500, 300);
        grid.spacing = new Vector2(10, 10);
        grid.cellSize = new Vector2(100, 50);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 3;

        // Three columns in a 500-wide rect with 10 spacing give (500 - 2 × 10) / 3 = 160 wide, and
        // the 100:50 aspect gives a height of 80.
        grid.SetLayoutHorizontal();
        Assert.Equal(new Vector2(160, 80), grid.cellSize);

        grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        grid.constraintCount = 2;
        // Two rows in a 300-tall rect give (300 - 10) / 2 = 145 tall, and the 2:1 aspect gives a
        // width of 290.
        grid.SetLayoutVertical();
        Assert.Equal(new Vector2(290, 145), grid.cellSize);
    }

    [Fact]
    public void ComponentPoolRentsUnderTheParentAndReusesReturnedOnes()
    {
        var parent = new GameObject("Pool").transform;
        var holder = new GameObject("Prefabs");
        // The prefab sits under an inactive holder, which keeps the template out of the active
        // scene.
        holder.SetActive(false);
        var prefab = new GameObject("Item").AddComponent<Text>();
        prefab.transform.SetParent(holder.transform);
        var pool = new ComponentPool<Text>(parent, prefab);

        var item = pool.Rent();
        Assert.Same(parent, item.transform.parent);
        // Return deactivates the item, and the next Rent hands back that same instance instead of
        // building a new one.
        pool.Return(item);
        Assert.False(item.gameObject.activeSelf);
        Assert.Same(item, pool.Rent());
    }
}
