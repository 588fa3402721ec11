// Stand-in for the Unity player, the host that the game's scripts run in: it keeps the scene, steps the
// player loop one frame at a time (Awake, Start, FixedUpdate, 2D contacts, Update, Invoke, coroutines, Destroy,
// scene loads), takes the player's mouse and keys, and records what the engine and the Android side were asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn {
    public static class Host {
        private class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
            public int frame;
        }

        private class Invocation {
            public MonoBehaviour owner;
            public string method;
            public float at, rate;
        }

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static int activeScene, pendingScene = -1, frame;
        private static float nextStep;
        private static readonly bool[] held = new bool[3], wasHeld = new bool[3];
        internal static readonly bool[] down = new bool[3], up = new bool[3];
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static long enableStamp;
        internal static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
        internal static AndroidJavaObject activity;

        /// <summary>The build list: scene names by build index.</summary>
        public static string[] Scenes { get; private set; }
        /// <summary>Layer names by index, as the project's tag manager sets them.</summary>
        public static readonly string[] Layers = new string[32];
        public static Vector3 MousePosition;
        public static bool HasQuit;
        /// <summary>Each call the game made on the Android activity, as "method(arg, ...)".</summary>
        public static readonly List<string> ActivityCalls = new List<string>();
        /// <summary>The text of each Android toast shown.</summary>
        public static readonly List<string> Toasts = new List<string>();

        /// <summary>Ends the running game and starts an empty scene from the build list.</summary>
        public static void Reset(string[] scenes, int activeIndex) {
            foreach (GameObject go in objects) {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            invocations.Clear();
            contacts.Clear();
            prefs.Clear();
            ActivityCalls.Clear();
            Toasts.Clear();
            Array.Clear(held);
            Array.Clear(wasHeld);
            Array.Clear(Layers);
            new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }.CopyTo(Layers, 0);
            Scenes = scenes;
            activeScene = activeIndex;
            pendingScene = -1;
            frame = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            nextStep = 0;
            HasQuit = false;
            MousePosition = Vector3.zero;
            Application.platform = RuntimePlatform.LinuxPlayer;
            activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        }

        /// <summary>A prefab: an asset outside the scene, never woken, updated or found.</summary>
        public static GameObject Prefab(string name) {
            return new GameObject(name) { asset = true };
        }

        public static void SetMouseButton(int button, bool isHeld) { held[button] = isHeld; }
        public static void MoveMouse(Vector2 world) { MousePosition = Camera.main.WorldToScreenPoint(world); }
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        public static void Run(float seconds) {
            for (int i = 0; i < Math.Round(seconds * 60); i++) {
                Frame();
            }
        }

        public static void Frame(float deltaTime = 1f / 60) {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            for (int i = 0; i < held.Length; i++) {
                down[i] = held[i] && !wasHeld[i];
                up[i] = !held[i] && wasHeld[i];
                wasHeld[i] = held[i];
            }
            keysDown.Clear();
            keysDown.UnionWith(pressed);
            pressed.Clear();

            List<MonoBehaviour> behaviours = Scene().SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours) {
                if (!behaviour.started && Running(behaviour)) {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Physics steps every Time.fixedDeltaTime until it catches up with the frame: FixedUpdate,
            // then a step that takes the forces added since the last one.
            for (; nextStep <= Time.time; nextStep += Time.fixedDeltaTime) {
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) {
                    body.totalForce = Vector2.zero;
                }
                foreach (MonoBehaviour behaviour in behaviours) {
                    if (behaviour.started && Running(behaviour)) {
                        Send(behaviour, "FixedUpdate");
                    }
                }
            }
            // Contacts are found once per frame, after all the FixedUpdates. Unity simulates after
            // each fixed step, so a frame with two steps here runs both FixedUpdates before any
            // contact is reported.
            StepPhysics();
            foreach (MonoBehaviour behaviour in behaviours) {
                if (behaviour.started && Running(behaviour)) {
                    Send(behaviour, "Update");
                }
            }
            foreach (Invocation invocation in invocations.ToList()) {
                if (!invocation.owner) {
                    invocations.Remove(invocation);
                } else if (Time.time >= invocation.at) {
                    invocation.at += invocation.rate;
                    if (invocation.rate < 0) {
                        invocations.Remove(invocation);
                    }
                    Send(invocation.owner, invocation.method);
                }
            }
            foreach (Routine routine in routines.ToList()) {
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy) {
                    routines.Remove(routine);
                } else if (frame > routine.frame && Time.time >= routine.wakeAt) {
                    Advance(routine);
                }
            }
            while (doomed.Count > 0) {
                Object obj = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingScene >= 0) {
                activeScene = pendingScene;
                pendingScene = -1;
                foreach (GameObject go in objects.ToList()) {
                    if (go && go.transform.parentTransform == null && !go.kept && !go.asset) {
                        DestroyNow(go);
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> Scene() { return objects.Where(go => go.activeInHierarchy).ToList(); }

        private static bool Running(Behaviour behaviour) { return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy; }

        internal static UnityEngine.SceneManagement.Scene ActiveScene() {
            return new UnityEngine.SceneManagement.Scene(Scenes[activeScene], activeScene);
        }

        internal static void LoadScene(int buildIndex) {
            if (buildIndex < 0 || buildIndex >= Scenes.Length) {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded: it is not in the build settings.");
                return;
            }
            pendingScene = buildIndex;
        }

        /// <summary>Calls a message method declared on the component's script, public or not.</summary>
        internal static void Send(Component target, string name, params object[] args) {
            for (Type type = target.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType) {
                MethodInfo method = type.GetMethod(name, Members);
                if (method != null) {
                    try {
                        method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                    }
                    catch (TargetInvocationException e) {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }
        }

        internal static void Attach(GameObject go, Component component) {
            component.owner = go;
            go.components.Add(component);
        }

        /// <summary>Adds what [RequireComponent] asks for first; the serializer's defaults come before Awake.</summary>
        internal static Component AddComponent(GameObject go, Type type) {
            // Only the first type of each [RequireComponent] is added here; Unity also adds the
            // second and third types it names.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (!required.m_Type0.IsAbstract && !go.Live().Any(required.m_Type0.IsInstanceOfType)) {
                    AddComponent(go, required.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(go, component);
            if (component is MonoBehaviour) {
                foreach (FieldInfo field in Fields(type, false)) {
                    Type fieldType = field.FieldType;
                    if (field.GetValue(component) == null && !typeof(Object).IsAssignableFrom(fieldType)) {
                        if (fieldType == typeof(string)) {
                            field.SetValue(component, "");
                        } else if (fieldType.IsArray) {
                            field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                        } else if (fieldType.IsDefined(typeof(SerializableAttribute), false) && !fieldType.IsAbstract && fieldType.GetConstructor(Type.EmptyTypes) != null) {
                            field.SetValue(component, Activator.CreateInstance(fieldType));
                        }
                    }
                }
            }
            if (go.activeInHierarchy) {
                Wake(component);
            }
            return component;
        }

        /// <summary>Serialized fields of a script (all = false), or every field of an engine component.</summary>
        private static IEnumerable<FieldInfo> Fields(Type type, bool all) {
            for (; type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType) {
                foreach (FieldInfo field in type.GetFields(Members)) {
                    if (all || ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly)) {
                        yield return field;
                    }
                }
            }
        }

        private static void Wake(Component component) {
            if (component is MonoBehaviour behaviour) {
                if (!behaviour.awoken) {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                if (behaviour && behaviour.enabled) {
                    Send(behaviour, "OnEnable");
                }
            }
        }

        /// <summary>Wakes and enables the scripts of an object that has just become active, and of its active children.</summary>
        internal static void Activate(GameObject go) {
            go.components.ToList().ForEach(Wake);
            foreach (Transform child in go.transform.children.ToList()) {
                if (child.gameObject.activeSelf) {
                    Activate(child.gameObject);
                }
            }
        }

        /// <summary>Copies the object with its children and components; references into the original point into the copy.</summary>
        internal static T Instantiate<T>(T original) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component from && !(from is Transform)) {
                    foreach (FieldInfo field in Fields(from.GetType(), !(from is MonoBehaviour))) {
                        field.SetValue(pair.Value, Remap(field.GetValue(from), map));
                    }
                }
            }
            if (copy.activeInHierarchy) {
                Activate(copy);
            }
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            GameObject copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.Live()) {
                if (!(component is Transform)) {
                    Component clone = (Component)Activator.CreateInstance(component.GetType(), true);
                    Attach(copy, clone);
                    map[component] = clone;
                }
            }
            foreach (Transform child in source.transform.children) {
                Clone(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map) {
            if (value is Object obj) {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is Array array) {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }

        /// <summary>Destroy waits for the end of the frame; DestroyImmediate does not.</summary>
        internal static void Destroy(Object obj, bool now) {
            if (!obj) {
                return;
            }
            if (now) {
                DestroyNow(obj);
            } else {
                doomed.Add(obj);
            }
        }

        private static void DestroyNow(Object obj) {
            if (!obj) {
                return;
            }
            if (obj is Transform transform) {
                obj = transform.gameObject;
            }
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToList()) {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components.ToList()) {
                    if (!(component is Transform)) {
                        DestroyNow(component);
                    }
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = go.transform.destroyed = true;
                objects.Remove(go);
            } else {
                Component component = (Component)obj;
                if (component is MonoBehaviour behaviour && behaviour.awoken) {
                    // No OnDisable is sent before OnDestroy here, unlike Unity, which first
                    // disables an enabled script on an active object.
                    Send(behaviour, "OnDestroy");
                }
                component.destroyed = true;
                component.owner.components.Remove(component);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
            Advance(new Routine { owner = owner, body = body });
        }

        private static void Advance(Routine routine) {
            routines.Remove(routine);
            try {
                if (!routine.body.MoveNext()) {
                    return;
                }
            }
            catch (Exception e) {
                Debug.LogException(e);
                return;
            }
            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            // Only WaitForSeconds delays a coroutine. Any other yielded value, such as a nested
            // IEnumerator, WaitForFixedUpdate or WaitForEndOfFrame, resumes it on the next frame,
            // unlike Unity, which waits on each.
            routine.wakeAt = wait == null ? 0 : Time.time + wait.seconds;
            routine.frame = frame;
            routines.Add(routine);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate) {
            invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate });
        }

        /// <summary>Colliders taking part in contacts and queries: active, enabled, and on a simulated body if any.</summary>
        internal static IEnumerable<Collider2D> Colliders() {
            return Scene().SelectMany(go => go.GetComponents<Collider2D>())
                .Where(c => c.enabled && (c.attachedRigidbody?.simulated ?? true));
        }

        /// <summary>No forces are simulated: only the contacts that start this frame are reported, to both sides.</summary>
        private static void StepPhysics() {
            List<Collider2D> colliders = Colliders().ToList();
            List<Outline> outlines = colliders.Select(c => c.Shape()).ToList();
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && outlines[i].Overlaps(outlines[j])) {
                        touching.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }
            // Neither side needs a Rigidbody2D here, so two colliders without bodies still get
            // Enter messages, while Unity reports no contact without one. No Stay or Exit messages
            // are sent.
            foreach ((Collider2D a, Collider2D b) in touching) {
                if (contacts.Contains((a, b))) {
                    continue;
                }
                if (a.isTrigger || b.isTrigger) {
                    Message(a, "OnTriggerEnter2D", b);
                    Message(b, "OnTriggerEnter2D", a);
                } else {
                    Message(a, "OnCollisionEnter2D", new Collision2D(b));
                    Message(b, "OnCollisionEnter2D", new Collision2D(a));
                }
            }
            contacts = touching;
        }

        private static void Message(Collider2D receiver, string name, object argument) {
            if (receiver) {
                foreach (MonoBehaviour behaviour in receiver.GetComponents<MonoBehaviour>()) {
                    if (behaviour) {
                        Send(behaviour, name, argument);
                    }
                }
            }
        }
    }
}
