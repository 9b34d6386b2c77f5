// Unity engine stand-in (not Unity): AndroidJavaObject and AndroidJavaClass - a plain stand-in for the Android
// device. It knows only what the scripts ask of it: UnityPlayer.currentActivity, the activity's
// getPackageManager() and getPackageName(), PackageManager.getPackageInfo(name, flags) and the PackageInfo fields
// packageName, versionName and versionCode, all answered from the device the host gave (Host.SetDevice).
// Any other class, method, field or signature fails as a JNI call would, with an AndroidJavaException.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		internal AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		const string UnityPlayer = "com.unity3d.player.UnityPlayer";
		const string Activity = "com.unity3d.player.UnityPlayerActivity";
		const string PackageManager = "android.content.pm.PackageManager";
		const string PackageInfo = "android.content.pm.PackageInfo";

		sealed class Device { internal string packageName, versionName; internal int versionCode; }
		static Device s_Device;	// null: the host has given none

		// The host's device; a null package name takes it away.
		internal static void SetDevice(string packageName, string versionName, int versionCode)
		{
			s_Device = packageName == null ? null : new Device { packageName = packageName, versionName = versionName, versionCode = versionCode };
		}

		readonly string m_ClassName;
		readonly Dictionary<string, object> m_Fields;
		bool m_Disposed;

		internal AndroidJavaObject(string className, Dictionary<string, object> fields)
		{
			Live(className);
			m_ClassName = className;
			m_Fields = fields ?? new Dictionary<string, object>();
		}

		// The class object itself has none of these instance methods and fields.
		public T Call<T>(string methodName, params object[] args)
		{
			Alive();
			if (this is AndroidJavaClass) throw NoSuch("method", methodName, typeof(T), args ?? new object[0]);
			args = args ?? new object[0];
			Device d = s_Device;
			object result;
			if (m_ClassName == Activity && methodName == "getPackageManager" && args.Length == 0)
				result = new AndroidJavaObject(PackageManager, (Dictionary<string, object>)null);
			else if (m_ClassName == Activity && methodName == "getPackageName" && args.Length == 0)
				result = d.packageName;
			else if (m_ClassName == PackageManager && methodName == "getPackageInfo" && args.Length == 2 && args[0] is string && args[1] is int)
			{
				if ((string)args[0] != d.packageName)
					throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + args[0]);
				result = new AndroidJavaObject(PackageInfo, new Dictionary<string, object> {
					{ "packageName", d.packageName }, { "versionName", d.versionName }, { "versionCode", d.versionCode } });
			}
			else throw NoSuch("method", methodName, typeof(T), args);
			if (!(result is T)) throw NoSuch("method", methodName, typeof(T), args);
			return (T)result;
		}

		public T Get<T>(string fieldName)
		{
			Alive();
			if (this is AndroidJavaClass) throw NoSuch("field", fieldName, typeof(T), null);
			object value;
			if (!m_Fields.TryGetValue(fieldName, out value) || !(value is T || value == null && !typeof(T).IsValueType))
				throw NoSuch("field", fieldName, typeof(T), null);
			return (T)value;
		}

		public T GetStatic<T>(string fieldName)
		{
			Alive();
			object value = m_ClassName == UnityPlayer && fieldName == "currentActivity" ? new AndroidJavaObject(Activity, (Dictionary<string, object>)null) : null;
			if (!(value is T)) throw NoSuch("static field", fieldName, typeof(T), null);
			return (T)value;
		}

		// Lets the Java object go, as Unity's does; it is not to be used after.
		public void Dispose()
		{
			// Only a flag is set here, unlike Unity, whose Dispose also deletes the JNI global
			// reference.
			m_Disposed = true;
			GC.SuppressFinalize(this);
		}

		static void Live(string className)
		{
			if (s_Device == null)
				throw new AndroidJavaException("AndroidJavaObject " + className + ": no Android device (the host has not set one)");
			if (className != UnityPlayer && className != Activity && className != PackageManager && className != PackageInfo)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}
		void Alive()
		{
			if (m_Disposed) throw new ObjectDisposedException("AndroidJavaObject " + m_ClassName);
			Live(m_ClassName);
		}
		AndroidJavaException NoSuch(string kind, string name, Type type, object[] args)
		{
			string signature = args == null ? type.Name : "(" + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.GetType().Name)) + ") " + type.Name;
			string error = kind == "method" ? "java.lang.NoSuchMethodError" : "java.lang.NoSuchFieldError";
			return new AndroidJavaException(error + ": no " + kind + " with name='" + name + "' signature='" + signature + "' in class L" + m_ClassName.Replace('.', '/') + ";");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, (Dictionary<string, object>)null) { }
	}
}
