// Stand-in for the rest of the Unity engine API that the game's scripts call: time, input, logging,
// application, preferences, camera, and the rendering, animation and audio components, which keep their
// state (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public static class Input {
        public static Vector3 mousePosition { get { return Host.MousePosition; } }
        public static bool GetMouseButtonDown(int button) { return Host.down[button]; }
        public static bool GetMouseButtonUp(int button) { return Host.up[button]; }
        public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public static class Application {
        /// <summary>The host's to set; not Android unless set.</summary>
        public static RuntimePlatform platform { get; set; }
        /// <summary>
        /// Only raises Host.HasQuit and play goes on, whereas Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { Host.HasQuit = true; }
    }

    public static class PlayerPrefs {
        public static string GetString(string key, string defaultValue) {
            return Host.prefs.TryGetValue(key, out string value) ? value : defaultValue;
        }
        public static void SetString(string key, string value) { Host.prefs[key] = value; }
    }

    /// <summary>Orthographic only: the camera tagged MainCamera maps the screen through its view.</summary>
    public class Camera : Behaviour {
        public float orthographicSize = 5f, nearClipPlane = 0.3f;
        /// <summary>
        /// Fixed and writable here, whereas in Unity these are read-only and follow the size of the
        /// render target.
        /// </summary>
        public int pixelWidth = 1920, pixelHeight = 1080;

        public static Camera main {
            get { return Host.Scene().Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera); }
        }

        private Vector3 HalfView { get { return new Vector3(this.orthographicSize * this.pixelWidth / this.pixelHeight, this.orthographicSize, 1); } }

        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 half = this.HalfView;
            Vector3 local = new Vector3((position.x / this.pixelWidth * 2 - 1) * half.x, (position.y / this.pixelHeight * 2 - 1) * half.y, this.nearClipPlane);
            Quaternion rotation = this.transform.rotation;
            return new Ray(this.transform.position + rotation * local, rotation * Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 half = this.HalfView;
            Vector3 local = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
            return new Vector3((local.x / half.x + 1) / 2 * this.pixelWidth, (local.y / half.y + 1) / 2 * this.pixelHeight, local.z);
        }
    }

    public class SpriteRenderer : Component {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class LineRenderer : Component {
        private Vector3[] positions = new Vector3[2];
        public float startWidth, endWidth;

        public int positionCount {
            get { return this.positions.Length; }
            set { Array.Resize(ref this.positions, value); }
        }
        public void SetPosition(int index, Vector3 position) { this.positions[index] = position; }
        public Vector3 GetPosition(int index) { return this.positions[index]; }
    }

    public class Animator : Behaviour {
        /// <summary>The triggers set, in order.</summary>
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name) { this.triggers.Add(name); }
    }

    public class AudioClip : Object {
        public float length { get; private set; }

        /// <summary>A blank clip of that many samples.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays nothing: it keeps the clip and when it was asked to start, and counts as playing until the clip's end.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        private bool played;
        private float startTime;

        public bool isPlaying { get { return this.played && this.clip != null && Time.time < this.startTime + this.clip.length; } }
        public void Play() { this.PlayDelayed(0); }
        public void PlayDelayed(float delay) {
            this.played = true;
            this.startTime = Time.time + delay;
        }
        public void Stop() { this.played = false; }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    /// <summary>Loads take effect at the end of the frame; the scenes' content is not written.</summary>
    public static class SceneManager {
        public static Scene GetActiveScene() { return Host.ActiveScene(); }
        public static void LoadScene(string sceneName) { Host.LoadScene(Array.IndexOf(Host.Scenes, sceneName)); }
        /// <summary>
        /// The mode is ignored: an Additive load replaces the scene just as Single does, unlike
        /// Unity, which keeps the open scene's objects.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Host.LoadScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent {
        private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { this.calls.Add(call); }
        public void RemoveListener(UnityAction call) { this.calls.Remove(call); }
        public void Invoke() { this.calls.ToList().ForEach(call => call()); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> {
        private readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { this.calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { this.calls.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { this.calls.ToList().ForEach(call => call(arg0, arg1)); }
    }
}

namespace UnityEngine.UI {
    /// <summary>The UI calls onClick.Invoke() when the button is clicked.</summary>
    public class Button : MonoBehaviour {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace Cinemachine {
    /// <summary>
    /// Stand-in for Cinemachine's virtual camera: the brain makes live the camera of highest Priority, and
    /// among those the one enabled last.
    /// </summary>
    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour {
        public int Priority = 10;
        private long enabledAt;

        public static CinemachineVirtualCamera Live {
            get { return FindObjectsOfType<CinemachineVirtualCamera>().OrderBy(c => c.Priority).ThenBy(c => c.enabledAt).LastOrDefault(); }
        }

        private void OnEnable() { this.enabledAt = ++Host.enableStamp; }
    }
}
