using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A settings asset with one shared instance, created on first use.
    /// </summary>
    public abstract class SettingsObject<T> : ScriptableObject where T : SettingsObject<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = CreateInstance<T>();
                }
                return instance;
            }
        }

        public bool IsInitialized { get; protected set; }
    }
}
