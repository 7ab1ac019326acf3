// Stand-in for the Android device (there is none here): builds an Intent as Android would, and
// the current activity's startActivity prints it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class AndroidJavaObject {
		public string className;
		public string action;
		public string type;
		public string uri;
		public readonly Dictionary<string, object> extras = new Dictionary<string, object>();

		public AndroidJavaObject(string className) {
			this.className = className;
		}

		public void Call(string methodName, params object[] args) {
			Call<AndroidJavaObject>(methodName, args);
		}

		/// <summary>Intent's setAction, putExtra and setType, and the activity's startActivity.</summary>
		public T Call<T>(string methodName, params object[] args) {
			// startActivity here only logs the Intent, while on a device Unity passes the call to
			// Java and Android starts the matching activity.
			if (methodName == "setAction")
				action = (string)args[0];
			else if (methodName == "putExtra")
				extras[(string)args[0]] = args[1];
			else if (methodName == "setType")
				type = (string)args[0];
			else if (methodName == "startActivity" && className == "android.app.Activity")
				EngineLoop.Log("share sent: " + args[0]);
			else
				throw new System.MissingMethodException(className, methodName);
			return (T)(object)this;
		}

		public override string ToString() {
			if (className == "android.net.Uri")
				return uri;
			return "Intent { act=" + action + " typ=" + type + " extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "} }";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}

		/// <summary>Intent's ACTION_ and EXTRA_ names, and UnityPlayer's currentActivity.</summary>
		public T GetStatic<T>(string fieldName) {
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			if (className == "android.content.Intent" && fieldName.StartsWith("ACTION_"))
				return (T)(object)("android.intent.action." + fieldName.Substring(7));
			if (className == "android.content.Intent" && fieldName.StartsWith("EXTRA_"))
				return (T)(object)("android.intent.extra." + fieldName.Substring(6));
			throw new System.MissingFieldException(className, fieldName);
		}

		/// <summary>Uri.parse.</summary>
		public T CallStatic<T>(string methodName, params object[] args) {
			if (className != "android.net.Uri" || methodName != "parse")
				throw new System.MissingMethodException(className, methodName);
			return (T)(object)new AndroidJavaObject(className) { uri = (string)args[0] };
		}
	}
}
