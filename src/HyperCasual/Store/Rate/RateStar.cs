/*
 * Represents one star in a rating row. Pointer down, enter, exit and up are forwarded to
 * serialized UnityEvents that carry this star's configured index, so a listener can tell which
 * star number was touched or hovered. Activate and Deactivate swap the star's sprite and color.
 * Activate also plays a short scale pulse, but only when the star goes from inactive to active
 * with animate left true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace HyperCasual.Store.Rate
{
    public class RateStar : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        [Serializable]
        public class RateStarEvent : UnityEvent<int> { }

        [SerializeField]
        Image sprite;

        [SerializeField]
        int index;

        /// <summary>
        /// Hides Component.transform with a reference cached in Awake; the pulse callbacks use this
        /// cached value.
        /// </summary>
        Transform transform;
        bool isActive = false;

        [SerializeField]
        RateStarEvent onPointerDown = new RateStarEvent();
        [SerializeField]
        RateStarEvent onPointerEnter = new RateStarEvent();
        [SerializeField]
        RateStarEvent onPointerExit = new RateStarEvent();
        [SerializeField]
        RateStarEvent onPointerUp = new RateStarEvent();

        void Awake()
        {
            this.transform = base.transform;
        }

        public void Activate(Sprite sprite, Color color, bool animate = true)
        {
            SetSprite(sprite, color);
            // An already active star, or a call with animate false, only swaps the sprite, so
            // repeated hovering does not restart the pulse.
            if (isActive || animate == false)
            {
                isActive = true;
                return;
            }

            this.DoOnEveryUpdate(0.5f, t =>
            {
                // The scale is 1 + 0.1 × (1 − n)², where n is the progress: n = 0 gives 1.1, n =
                // 0.5 gives 1.025, and n = 1 gives 1.0.
                float normalize = t / 0.5f; //0 - 1
                transform.localScale = Vector3.one * (1 + 0.1f * (1 - normalize) * (1 - normalize));
            }, () =>
            {
                // The completion callback snaps the scale back to exactly one, so frame timing
                // cannot leave a residual scale.
                transform.localScale = Vector3.one;
            });

            isActive = true;
        }

        public void Deactivate(Sprite sprite, Color color)
        {
            SetSprite(sprite, color);
            isActive = false;
        }

        void SetSprite(Sprite sprite, Color color)
        {
            this.sprite.sprite = sprite;
            this.sprite.color = color;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onPointerDown.Invoke(this.index);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter.Invoke(this.index);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit.Invoke(this.index);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onPointerUp.Invoke(this.index);
        }
    }
}
