// Stand-in for the Unity engine, which cannot run here and no registry serves. It holds only the
// members this project's scripts and its example host call, each doing the plain thing Unity does:
// a flat list of loaded objects, lookups that see only objects active in the hierarchy, PlayerPrefs
// and timeScale that outlive a scene load. It loads no scenes and renders nothing: LoadScene only
// changes the active scene's build index. Members marked "host" are what the engine does behind
// the scripts' back, for the example program that plays its part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{

    public class Object
    {

        public string name;

        public static T[] FindObjectsOfType<T>() where T : Object
        {

            return GameObject.loaded.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType);

    }

    public class GameObject : Object
    {

        // host: the objects of the loaded scene; clearing it unloads the scene
        public static readonly List<GameObject> loaded = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();

        bool active = true;

        public string tag = "Untagged";

        public Transform transform;

        public GameObject(string name, params Type[] components)
        {

            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);

            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {

                Attach((Component)Activator.CreateInstance(type));

            }

            loaded.Add(this);

        }

        void Attach(Component component)
        {

            component.gameObject = this;
            components.Add(component);

        }

        public T AddComponent<T>() where T : Component, new()
        {

            T component = new T();
            Attach(component);
            return component;

        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public static GameObject Find(string name) => loaded.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => loaded.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>
        /// Calls the named method, private ones too, on every MonoBehaviour of the object, and logs
        /// as Unity does when none has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {

            bool received = false;

            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {

                received |= behaviour.Receive(methodName, value);

            }

            if (!received)
            {

                Console.WriteLine("SendMessage " + methodName + " has no receiver!");

            }

        }

    }

    public class Component : Object
    {

        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

    }

    public class Behaviour : Component
    {

        public bool enabled = true;

    }

    public class MonoBehaviour : Behaviour
    {

        // host: one frame, Update on each enabled behaviour of an active object
        public static void RunFrame()
        {

            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
            {

                if (behaviour.enabled)
                {

                    behaviour.Receive("Update", null);

                }

            }

        }

        internal bool Receive(string methodName, object value)
        {

            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return method != null;

        }

    }

    public class Transform : Component
    {

        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {

            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);

        }

    }

    public class RectTransform : Transform
    {

        public Vector3 anchoredPosition3D;

        public Vector2 anchoredPosition
        {

            get => new Vector2(anchoredPosition3D.x, anchoredPosition3D.y);
            set => anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z);

        }

    }

    public struct Vector2
    {

        public float x, y;

        public Vector2(float x, float y)
        {

            this.x = x;
            this.y = y;

        }

    }

    public struct Vector3
    {

        public float x, y, z;

        public Vector3(float x, float y, float z)
        {

            this.x = x;
            this.y = y;
            this.z = z;

        }

    }

    public class Camera : Behaviour
    {

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

    }

    public class Canvas : Behaviour
    {

        public Camera worldCamera;

    }

    public class Collider : Component
    {

    }

    public class AudioListener : Behaviour
    {

    }

    public class AudioSource : Behaviour
    {

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

    }

    public class Material : Object
    {

    }

    public static class RenderSettings
    {

        public static float ambientIntensity;

        public static Material skybox;

    }

    public static class PlayerPrefs
    {

        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value) => ints[key] = value;

        public static void DeleteAll() => ints.Clear();

    }

    public static class Time
    {

        public static float timeScale = 1;

        // host: the length of the frame being run, before timeScale
        public static float unscaledDeltaTime;

        public static float deltaTime => unscaledDeltaTime * timeScale;

    }

    public enum KeyCode
    {

        Escape

    }

    public static class Input
    {

        // host: the keys held down during the frame being run
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);

    }

}

namespace UnityEngine.UI
{

    public class Graphic : Behaviour
    {

        public RectTransform rectTransform => (RectTransform)transform;

    }

    public class Text : Graphic
    {

        public string text;

    }

    public class Image : Graphic
    {

        float fill = 1;

        public float fillAmount
        {

            get => fill;
            set => fill = Math.Clamp(value, 0, 1);

        }

    }

}

namespace UnityEngine.SceneManagement
{

    public struct Scene
    {

        public int buildIndex;

    }

    public static class SceneManager
    {

        // host: the build index of the scene that is loaded
        public static int activeBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = activeBuildIndex };

        public static void LoadScene(int sceneBuildIndex) => activeBuildIndex = sceneBuildIndex;

    }

}

namespace UnityEngine.Audio
{

}
