// Stand-in for the Unity engine: only the members that the plug-in, the example and the tests call.
// Objects, their components and children live in plain lists; no engine loop runs.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastInstanceId;
        private readonly int _instanceId = ++_lastInstanceId;

        public int GetInstanceID() => _instanceId;
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new();
        private readonly List<GameObject> _children = new();

        // A root object of the scene, or a child of the parent, in the parent's scene.
        public GameObject(Scene scene = null, GameObject parent = null)
        {
            if (parent != null)
            {
                this.scene = parent.scene;
                parent._children.Add(this);
            }
            else
            {
                this.scene = scene;
                scene?.Add(this);
            }
        }

        public Scene scene { get; }
        public Transform transform { get; } = new();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new() { gameObject = this };
            _components.Add(component);
            Call(component, "Awake", null);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        // Every object here is active, so includeInactive changes nothing.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _components.OfType<T>()
                .Concat(_children.SelectMany(child => child.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        public void SendMessage(string methodName) => CallOnComponents(methodName, null);

        internal void CallOnComponents(string methodName, object[] parameters)
        {
            foreach (Component component in _components.ToArray())
            {
                Call(component, methodName, parameters);
            }
        }

        // Calls a method by name, public or not, as Unity does for Awake, Update and SendMessage.
        private static void Call(object target, string methodName, object[] parameters)
        {
            target.GetType()
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, parameters, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public sealed class Transform
    {
        public Vector3 position;
    }

    public class Rigidbody : Component
    {
        public float linearDamping;
        public float angularDamping;
    }

    public static class Time
    {
        // Seconds since the game started; set by the caller, since no engine loop advances it.
        public static float time { get; set; }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }
}

namespace UnityEngine.SceneManagement
{
    public sealed class Scene
    {
        private readonly List<GameObject> _roots = new();

        public GameObject[] GetRootGameObjects() => _roots.ToArray();

        internal void Add(GameObject root) => _roots.Add(root);
    }
}
