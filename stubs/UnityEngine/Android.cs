// Stand-in for Android's Java bridge, reached only on the Android setting. Only the class that the
// game asks for is known: android.os.Environment answers that storage is mounted and gives a
// folder under persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal string path;

		public T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "getAbsolutePath") return (T)(object)path;
			throw new InvalidOperationException("Unknown Java method " + methodName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaClass(string className) { this.className = className; }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == "android.os.Environment" && methodName == "getExternalStorageState") return (T)(object)"mounted";
			if (className == "android.os.Environment" && methodName == "getExternalStorageDirectory")
				return (T)(object)new AndroidJavaObject { path = Path.Combine(Application.persistentDataPath, "storage") };
			throw new InvalidOperationException("Unknown Java method " + className + "." + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == "android.os.Environment" && fieldName == "MEDIA_MOUNTED") return (T)(object)"mounted";
			throw new InvalidOperationException("Unknown Java field " + className + "." + fieldName);
		}
	}
}
