// Stand-in of the Unity engine (UnityEngine.dll): the Java bridge. UnityPlayer.currentActivity is the activity of stubs/Android.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class AndroidJavaObject {
		internal object target;

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }

		object Invoke(string methodName, object[] args) {
			MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			if (m == null) throw new MissingMethodException("java.lang.NoSuchMethodError: " + methodName);
			return m.Invoke(target, args);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public T GetStatic<T>(string fieldName) {
			// Only UnityPlayer.currentActivity can be read in this stub. Any other static field
			// throws, unlike Unity, which reads any Java field.
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") {
				object jo = new AndroidJavaObject { target = Android.UnityPlayerActivity.current };
				return (T)jo;
			}
			throw new MissingFieldException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
		}
	}
}
