// Stand-in for the part of the Unity engine API that the game's scripts call: Unity is the host and is
// not rebuilt. Objects, components and their state live here; StandIn.Host runs the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine {
    public class Object {
        private static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        private string objectName;

        public virtual string name { get { return this.objectName; } set { this.objectName = value; } }
        internal virtual bool Alive { get { return !this.destroyed; } }

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.Alive; }
        public static bool operator ==(Object a, Object b) {
            bool aLive = a, bLive = b;
            return aLive && bLive ? ReferenceEquals(a, b) : !aLive && !bLive;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Compares references only, so a destroyed object does not Equals null here, unlike Unity,
        /// whose Equals follows the same destroyed-is-null rule as ==.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return this.id; }
        /// <summary>
        /// Uses the short type name, as Player (Transform), where Unity prints the full one, as
        /// Player (UnityEngine.Transform).
        /// </summary>
        public override string ToString() { return this ? this.name + " (" + this.GetType().Name + ")" : "null"; }

        public static void Destroy(Object obj) { Host.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { Host.Destroy(obj, true); }
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of the hierarchy, so a call on a child keeps the whole tree; Unity
            // keeps only root objects this way and only warns when given a child.
            go.transform.root.gameObject.kept = true;
        }
        public static T Instantiate<T>(T original) where T : Object { return Host.Instantiate(original); }
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Host.Scene().SelectMany(go => go.GetComponents<T>()).ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
    }

    public class MissingReferenceException : Exception {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, kept, active = true;
        public int layer;
        public string tag = "Untagged";

        public Transform transform { get; }

        public GameObject(string name = "New Game Object") {
            this.name = name;
            this.transform = new Transform();
            Host.Attach(this, this.transform);
            Host.objects.Add(this);
        }

        public bool activeSelf { get { return this.active; } }
        public bool activeInHierarchy {
            get {
                Transform parent = this.transform.parentTransform;
                return this.active && (parent == null ? !this.asset : parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value) {
            bool was = this.activeInHierarchy;
            this.active = value;
            if (!was && this.activeInHierarchy) {
                Host.Activate(this);
            }
        }

        internal IEnumerable<Component> Live() { return this.components.Where(c => !c.destroyed); }
        public T AddComponent<T>() where T : Component { return (T)Host.AddComponent(this, typeof(T)); }
        public T GetComponent<T>() { return this.Live().OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return this.Live().OfType<T>().ToArray(); }
        /// <summary>Searches this object always, and of its children only those active in the hierarchy.</summary>
        public T[] GetComponentsInChildren<T>() {
            return this.Live().OfType<T>().Concat(this.transform.children
                .Where(child => child.gameObject.activeInHierarchy)
                .SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public static GameObject Find(string name) { return Host.Scene().FirstOrDefault(go => go.name == name); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.Scene().Where(go => go.tag == tag).ToArray(); }
    }

    public class Component : Object {
        internal GameObject owner;
        internal override bool Alive { get { return !this.destroyed && this.owner != null; } }

        public GameObject gameObject {
            get {
                if (!this) {
                    throw new MissingReferenceException("The " + this.GetType().Name + " has been destroyed but you are still trying to access it.");
                }
                return this.owner;
            }
        }
        public Transform transform { get { return this.gameObject.transform; } }
        public override string name { get { return this.gameObject.name; } set { this.gameObject.name = value; } }

        public T GetComponent<T>() { return this.gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return this.gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return this.gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field, so switching it calls no OnEnable or OnDisable here, unlike Unity's
        /// property, which does on an active object.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Host.StartCoroutine(this, routine);
            return new Coroutine();
        }
        public void Invoke(string methodName, float time) { Host.Invoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.Invoke(this, methodName, time, repeatRate); }
    }

    public class Transform : Component {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return this.parentTransform; } }
        public Transform root { get { return this.parentTransform == null ? this : this.parentTransform.root; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            Vector3 world = this.position;
            this.parentTransform?.children.Remove(this);
            this.parentTransform = newParent;
            newParent?.children.Add(this);
            // Only the world position is kept; Unity keeps world rotation and scale as well, so a
            // child under a turned or scaled parent ends up with a different world rotation here.
            if (worldPositionStays) {
                this.position = world;
            }
        }

        public Vector3 position {
            get { return this.parentTransform == null ? this.localPosition : this.parentTransform.TransformPoint(this.localPosition); }
            set { this.localPosition = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return this.parentTransform == null ? this.localRotation : this.parentTransform.rotation * this.localRotation; }
            set { this.localRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
        }
        public Vector3 localEulerAngles {
            get { return this.localRotation.eulerAngles; }
            set { this.localRotation = Quaternion.Euler(value); }
        }

        public Vector3 TransformPoint(Vector3 point) {
            Vector3 local = this.localPosition + this.localRotation * Vector3.Scale(this.localScale, point);
            return this.parentTransform == null ? local : this.parentTransform.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 point) {
            if (this.parentTransform != null) {
                point = this.parentTransform.InverseTransformPoint(point);
            }
            Vector3 q = Quaternion.Inverse(this.localRotation) * (point - this.localPosition);
            return new Vector3(q.x / this.localScale.x, q.y / this.localScale.y, q.z / this.localScale.z);
        }

        /// <summary>A child by name, or a path of names split by '/'; inactive children count.</summary>
        public Transform Find(string path) {
            Transform found = this;
            foreach (string part in path.Split('/')) {
                found = found.children.FirstOrDefault(child => child.gameObject.name == part);
                if (found == null) {
                    return null;
                }
            }
            return found;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { this.m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
