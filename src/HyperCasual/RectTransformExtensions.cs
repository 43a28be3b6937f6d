using UnityEngine;

namespace HyperCasual
{
    public static class RectTransformExtensions
    {
        public static float GetWidth(this RectTransform transform)
        {
            return transform.rect.width;
        }

        public static float GetHeight(this RectTransform transform)
        {
            return transform.rect.height;
        }
    }
}
