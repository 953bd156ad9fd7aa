// Stand-in for the Unity engine (namespace UnityEngine), which can't be had here. It is just
// enough to hold GameObjects and their components, call a component's methods by name as the
// engine does, keep PlayerPrefs in a file and load text resources. It renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // There is only one scene here, so nothing is ever unloaded.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Inactive objects are found too here, while Unity's FindObjectsOfType skips them by
        /// default.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.sScene.SelectMany(g => g.mComponents.Prepend<Object>(g)).OfType<T>().ToArray();
        }

        /// <summary>
        /// Removes at once, while Unity delays destruction to the end of the frame; a destroyed
        /// GameObject's children stay in the scene here.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is Component component) component.gameObject.mComponents.Remove(component);
            else GameObject.sScene.Remove((GameObject)target);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> sScene = new List<GameObject>();
        internal readonly List<Component> mComponents = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            sScene.Add(this);
        }

        /// <summary>
        /// May return an inactive object; Unity's FindGameObjectWithTag returns only active ones.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return sScene.FirstOrDefault(g => g.tag == tag);
        }

        /// <summary>
        /// Only sets the flag; Unity also deactivates the children and calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() { return mComponents.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            mComponents.Add(component);
            Call(component, "Awake", null);
            return component;
        }

        /// <summary>Calls the method on every component that has it, private ones included.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method no component has is skipped silently, while Unity by default logs an error
            // when nothing receives the message.
            foreach (Component component in mComponents.ToArray()) Call(component, methodName, value);
        }

        private static void Call(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Transform parent;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/PATH.* from beside the build's output; only text assets.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // The device's network; a test may take it away.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    /// <summary>Kept in PlayerPrefs.json in the working folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly Dictionary<string, string> sValues = File.Exists(FileName)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) { return sValues.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { return sValues.TryGetValue(key, out string value) ? value : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(GetString(key, null), out int value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetString(string key, string value) { sValues[key] = value; Save(); }
        public static void DeleteAll() { sValues.Clear(); Save(); }
        private static void Save() { File.WriteAllText(FileName, JsonSerializer.Serialize(sValues)); }
    }

    public static class Random
    {
        private static readonly System.Random sRandom = new System.Random();

        /// <summary>An int from min up to max, max excluded.</summary>
        public static int Range(int min, int max) { return sRandom.Next(min, max); }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }
}
