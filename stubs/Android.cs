// Stand-in for Unity's Android bridge. The current activity records each call the game makes on it and
// runs runOnUiThread's runnable; a Toast records its text when shown. Nothing here completes or fails an
// ad: that is the ad SDK's call of SDKManager.onAdComplete or onAdFailed.
using System;
using StandIn;

namespace UnityEngine {
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable {
        private readonly string className;
        private string text;

        public AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args) {
            if (methodName == "runOnUiThread") {
                ((AndroidJavaRunnable)args[0])();
            } else if (this.className == "android.widget.Toast" && methodName == "show") {
                Host.Toasts.Add(this.text);
            } else {
                Host.ActivityCalls.Add(methodName + "(" + string.Join(", ", args) + ")");
            }
        }

        /// <summary>Toast.makeText(context, text, duration).</summary>
        public T CallStatic<T>(string methodName, params object[] args) {
            return (T)(object)new AndroidJavaObject(this.className) { text = (string)args[1] };
        }

        /// <summary>UnityPlayer.currentActivity; other fields, such as Toast.LENGTH_SHORT, read as 0.</summary>
        public T GetStatic<T>(string fieldName) {
            return fieldName == "currentActivity" ? (T)(object)Host.activity : default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
