// Stand-in of the Unity engine (not Unity): the object and component model the game's scripts
// run on. Objects live in one scene list; the host drives them through PlayerLoop.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        internal bool destroyPending;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            obj.destroyPending = true;
            PlayerLoop.pendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in PlayerLoop.sceneObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            clone.AwakeTree();
            return original is Component ? (Object)map[original] : clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, false);
            // A clone of a prefab is always active here, even when the prefab root was saved
            // inactive, whereas Unity keeps the active state of the original.
            clone.activeSelfValue = source.activeSelfValue || source.isPrefab;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform);
            }
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine") continue;
                // Every instance field, public or private, is copied; references into the cloned
                // tree are swapped for their clones, and all other references are shared. Unity
                // copies only serialized fields, and it gives lists and arrays their own copies.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
                    f.SetValue(to, v);
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            to.CopyFrom(from);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isPrefab;
        internal bool awoken;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool awake)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            PlayerLoop.sceneObjects.Add(this);
            awoken = awake;
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isPrefab || destroyed || !activeSelfValue) return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive) AwakeTree();
            else if (wasActive && !isActive) DisableTree();
        }

        internal void AwakeTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
            {
                c.AwakeIfNeeded();
            }
            foreach (var c in components.ToArray())
            {
                if (c is Behaviour b && b.enabledValue) b.CallEnable();
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.AwakeTree();
        }

        void DisableTree()
        {
            foreach (var c in components.ToArray())
            {
                if (c is Behaviour b && b.enabledValue && b.awoken) b.CallDisable();
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue) child.gameObject.DisableTree();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy)
            {
                c.AwakeIfNeeded();
                if (c is Behaviour b && b.enabledValue && !c.destroyed) b.CallEnable();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents<T>());
            foreach (var child in transform.children) child.gameObject.CollectInChildren(found, includeInactive);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// A message that no component handles is dropped without a word, whereas Unity's default
        /// requires a receiver and logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
            {
                if (c.destroyed) continue;
                if (value == null) PlayerLoop.Call(c, methodName);
                else PlayerLoop.Call(c, methodName, value);
            }
        }

        /// <summary>
        /// Only an exact match on the whole name is found; unlike Unity, a path with slashes does
        /// not walk down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return PlayerLoop.sceneObjects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.name == name);
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        internal virtual void CopyFrom(Component other)
        {
        }

        internal void AwakeIfNeeded()
        {
            if (awoken || destroyed) return;
            awoken = true;
            PlayerLoop.Call(this, "Awake");
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position here is only the sum of the local positions up the chain, whereas
            // Unity also applies each parent's rotation and scale.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (!awoken || destroyed || !gameObject.activeInHierarchy) return;
                if (value) CallEnable();
                else CallDisable();
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }

        internal void CallEnable()
        {
            PlayerLoop.Call(this, "OnEnable");
        }

        internal void CallDisable()
        {
            PlayerLoop.Call(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// The routine starts even on an inactive object, where Unity logs an error and does not
        /// start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in PlayerLoop.coroutines.Where(c => c.owner == this && c.Holds(routine)).ToArray()) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in PlayerLoop.coroutines.Where(c => c.owner == this).ToArray()) co.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.timers.Add(new PlayerLoop.Timer { due = Time.time + time, owner = this, run = () => PlayerLoop.Call(this, methodName) });
        }

    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        object waitingOn;
        internal bool done;
        internal int frame = Time.frameCount;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Holds(IEnumerator routine)
        {
            return this.routine == routine;
        }

        internal void Advance()
        {
            if (done) return;
            if (owner.destroyed)
            {
                done = true;
                return;
            }
            if (waitingOn is WaitForSeconds waiting && Time.time < waiting.until) return;
            frame = Time.frameCount;
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            // Only WaitForSeconds is waited on here. Any other yielded value, such as a Coroutine
            // or an AsyncOperation, resumes on the next frame, whereas Unity waits for a nested
            // coroutine to finish.
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds w) w.until = Time.time + w.seconds;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
