// A plain stand-in for the Unity engine, which can't be had here: only the members that the
// game's scripts, its start (example/) and the tests call, doing what the engine does with them.
// Scenes are built by code registered in SceneManager.scenes instead of scene files, and whoever
// runs the frames sends the messages (Update, OnMouseDown, OnApplicationQuit) with SendToAll.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// A copy of the prefab with its own copies of the prefab's components, placed there and
        /// added to the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name);
            copy.components.AddRange(original.components.Select(component => component.CopyTo(copy)));
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            SceneManager.objects.Remove(obj as GameObject);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Console.WriteLine(message);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; } = new Transform();
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// A new object joins the loaded scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            SceneManager.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Calls the method of that name, private ones included, on each component that has one;
        /// an exception thrown by it is logged instead of stopping the others, as the engine does.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try
                {
                    method?.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(e.InnerException);
                }
            }
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
    }

    public struct Quaternion
    {
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;
    }

    public class Camera : Component
    {
        /// <summary>
        /// The loaded scene's camera.
        /// </summary>
        public static Camera main => SceneManager.objects.Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera != null);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color;

        public Color GetColor(string name) => color;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The loaded scene's objects.
        /// </summary>
        public static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// Builds each scene by its name, in place of the editor's scene files.
        /// </summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>
        /// Empties the scene, builds the named one, then sends Awake and then Start to it.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            objects.Clear();
            scenes[sceneName]();
            SendToAll("Awake");
            SendToAll("Start");
        }

        /// <summary>
        /// Sends the message to every active object of the scene.
        /// </summary>
        public static void SendToAll(string methodName)
        {
            foreach (GameObject obj in objects.ToArray())
            {
                if (obj.activeSelf)
                {
                    obj.SendMessage(methodName);
                }
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }

    public class TMP_InputField : Component
    {
        private string m_Text = "";

        public event Action<string> onValueChanged;

        /// <summary>
        /// Setting a new text calls the value-changed callback with it.
        /// </summary>
        public string text
        {
            get
            {
                return m_Text;
            }
            set
            {
                if (value != m_Text)
                {
                    m_Text = value;
                    onValueChanged?.Invoke(value);
                }
            }
        }
    }
}
