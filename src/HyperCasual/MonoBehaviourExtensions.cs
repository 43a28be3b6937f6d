using System;
using System.Collections;
using UnityEngine;

namespace HyperCasual
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Calls onUpdate with the elapsed time every frame for duration seconds, then onComplete.
        /// </summary>
        public static void DoOnEveryUpdate(this MonoBehaviour behaviour, float duration, Action<float> onUpdate, Action onComplete)
        {
            behaviour.StartCoroutine(EveryUpdate(duration, onUpdate, onComplete));
        }

        private static IEnumerator EveryUpdate(float duration, Action<float> onUpdate, Action onComplete)
        {
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                onUpdate(t);
                yield return null;
            }
            onComplete();
        }
    }
}
