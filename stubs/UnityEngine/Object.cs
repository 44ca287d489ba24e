// Stand-in for the Unity engine (not Unity itself): objects, components and the calls that
// Unity makes by name (Awake, OnEnable, OnDisable, OnDestroy, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        bool m_destroyed;

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        /// <summary>
        /// Immediate, unlike Unity's end-of-frame destroy.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go)
            {
                // Only this object's own components are destroyed; child GameObjects stay alive,
                // whereas Unity destroys a GameObject's children with it.
                foreach (var c in go.m_components.ToArray())
                    Destroy(c);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.enabled)
                    c.Call("OnDisable");
                c.Call("OnDestroy");
                c.gameObject.m_components.Remove(c);
            }
            o.m_destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        public string name;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!m_components.Any(r.requiredComponent.IsInstanceOfType))
                    AddComponent(r.requiredComponent);

            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            m_components.Add(c);
            c.Call("Awake");
            if (c is Behaviour b && b.enabled)
                c.Call("OnEnable");
            return c;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public void SendMessage(string methodName)
        {
            // A message no component handles is silently ignored, whereas Unity's default
            // SendMessage logs an error when there is no receiver.
            foreach (var c in m_components.ToArray())
                c.Call(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            foreach (var child in transform.m_children)
                if (found == null)
                    found = child.GetComponentInChildren<T>();
            return found;
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        internal void Call(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                Call(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position and rotation only; there is no scale.
    /// </summary>
    public class Transform : Component
    {
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent)
                    m_parent.m_children.Remove(this);
                // The local pose is kept as it is, so the world position moves with the new
                // parent, whereas Unity's parent setter keeps the world position.
                m_parent = value;
                if (value)
                    value.m_children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return m_parent ? m_parent.rotation * localPosition + m_parent.position : localPosition; }
            set { localPosition = m_parent ? Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position) : value; }
        }

        public Quaternion rotation
        {
            get { return m_parent ? m_parent.rotation * localRotation : localRotation; }
            set { localRotation = m_parent ? Quaternion.Inverse(m_parent.rotation) * value : value; }
        }

        public Vector3 right
        {
            get { return rotation * new Vector3(1, 0, 0); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.TR(position, rotation); }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type requiredComponent;

        public RequireComponent(Type requiredComponent)
        {
            this.requiredComponent = requiredComponent;
        }
    }
}
