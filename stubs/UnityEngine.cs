// Stand-in for the Unity engine: only the members that the plugin, example and tests call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        private bool _destroyed;

        public static void Destroy(Object obj) => obj._destroyed = true;

        // Unity's rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a?._destroyed != false && b?._destroyed != false || ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);
    }
#pragma warning restore CS0660, CS0661

    public class GameObject
    {
        internal readonly List<Component> _components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            return component;
        }

        // Calls the named method, private too, on each component, as the engine calls Start or Update.
        public void SendMessage(string methodName)
        {
            foreach (var component in _components.ToList())
            {
                component.GetType()
                    .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component => gameObject._components.OfType<T>().FirstOrDefault(c => c != null);
    }

    public class MonoBehaviour : Component
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }
}
