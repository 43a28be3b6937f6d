// Stand-in for Unity's runtime services: PlayerPrefs (in memory), JsonUtility (public and
// [SerializeField] fields), Application, Debug, Screen, Input (set by the host), Camera, and the
// attributes and asset types the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public readonly int order;
        public DefaultExecutionOrder(int order) => this.order = order;
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetInt(string key, int value) => values[key] = value.ToString();
        /// <summary>
        /// A value stored with SetString still reads as an int when it parses, whereas Unity keeps
        /// the type and returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
        /// <summary>
        /// Nothing is written anywhere, unlike Unity, which writes the stored preferences to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseSerializedFields } },
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
        };

        /// <summary>
        /// Objects are read and written through their serialized fields only, as Unity does, with
        /// the serialization callbacks.
        /// </summary>
        private static void UseSerializedFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            info.Properties.Clear();
            foreach (var field in Scene.SerializedFields(info.Type))
            {
                var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                info.Properties.Add(property);
            }

            if (info.Type.IsClass && info.Type.GetConstructor(Type.EmptyTypes) == null)
            {
                info.CreateObject = () => Activator.CreateInstance(info.Type, true);
            }

            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(info.Type))
            {
                info.OnSerializing = o => ((ISerializationCallbackReceiver)o).OnBeforeSerialize();
                info.OnDeserialized = o => ((ISerializationCallbackReceiver)o).OnAfterDeserialize();
            }
        }

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => (T)JsonSerializer.Deserialize(json, typeof(T), options);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var read = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), options);
            // Every serialized field is copied from a freshly read object, so a field absent from
            // the JSON takes a new instance's default value, whereas Unity leaves such fields as
            // they were.
            foreach (var field in Scene.SerializedFields(objectToOverwrite.GetType()))
            {
                field.SetValue(objectToOverwrite, field.GetValue(read));
            }

            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        WindowsPlayer,
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        public static string identifier { get; set; } = "com.studio.snowballfight";
        public static string productName { get; set; } = "SnowballFight";
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), identifier);

        /// <summary>
        /// URLs the game asked to open, in order; the host may show them.
        /// </summary>
        public static readonly List<string> openedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Log("Error: " + message);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>
    /// One pointer; the host sets its position and button, and each frame tells presses apart.
    /// </summary>
    public static class Input
    {
        private static bool pressed, pressedLastFrame;
        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(bool down) => pressed = down;
        /// <summary>
        /// The button argument is ignored, so every button reports the single pointer, unlike
        /// Unity, which tracks each mouse button separately.
        /// </summary>
        public static bool GetMouseButton(int button) => pressed;
        public static bool GetMouseButtonDown(int button) => pressed && !pressedLastFrame;
        public static bool GetMouseButtonUp(int button) => !pressed && pressedLastFrame;
        internal static void EndFrame() => pressedLastFrame = pressed;
        internal static void Reset() => pressed = pressedLastFrame = false;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Perspective projection onto the screen in pixels; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var focal = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + local.x / local.z * focal, Screen.height / 2f + local.y / local.z * focal, local.z);
        }
    }
}
