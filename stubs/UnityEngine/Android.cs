// Stand-in for Unity's Java bridge: a Java class is the C# class whose full name is the Java class name
// (stubs/Android/), reached by reflection; a missing class or member throws as Unity does.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal Type m_type;
		internal object m_object;

		internal AndroidJavaObject() { }
		internal static AndroidJavaObject Wrap(object o)
		{
			return o == null ? null : new AndroidJavaObject { m_type = o.GetType(), m_object = o };
		}

		public T Call<T>(string name, params object[] args) { return Convert<T>(Invoke(name, args)); }
		public T Get<T>(string name) { return Convert<T>(Read(name)); }
		/// <summary>
		/// Does nothing in this stub; Unity's Dispose frees the Java reference.
		/// </summary>
		public void Dispose() { }

		// A static call also finds the class's inherited statics, as in Java.
		protected object Invoke(string name, object[] args)
		{
			// Takes the first method with this name and argument count, ignoring argument types;
			// Unity matches the Java signature.
			BindingFlags flags = BindingFlags.Public | (m_object == null ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
			foreach (MethodInfo mi in m_type.GetMethods(flags))
				if (mi.Name == name && mi.GetParameters().Length == args.Length)
					try {
						return mi.Invoke(m_object, Unwrap(args));
					}
					catch (TargetInvocationException e) {
						throw new AndroidJavaException(e.InnerException.Message);
					}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + name + "' in class " + m_type.FullName);
		}
		// A Java field is a C# field or property of that name.
		protected object Read(string name)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
			FieldInfo f = m_type.GetField(name, flags);
			if (f != null)
				return f.GetValue(m_object);
			PropertyInfo p = m_type.GetProperty(name, flags);
			if (p != null)
				return p.GetValue(m_object);
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + m_type.FullName);
		}

		protected static T Convert<T>(object o)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)Wrap(o);
			return (T)o;
		}
		static object[] Unwrap(object[] args)
		{
			object[] r = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
				r[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).m_object : args[i];
			return r;
		}
		internal static Type FindClass(string name)
		{
			Type t = Assembly.Load("Android").GetType(name);
			if (t == null)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
			return t;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { m_type = FindClass(className); }

		public void CallStatic(string name, params object[] args) { Invoke(name, args); }
		public T CallStatic<T>(string name, params object[] args) { return Convert<T>(Invoke(name, args)); }
		public T GetStatic<T>(string name) { return Convert<T>(Read(name)); }
	}

	public static class AndroidJNI
	{
		/// <summary>
		/// Fixed values, no effect here; Unity attaches the thread to the Java VM and pushes or
		/// pops a JNI local frame.
		/// </summary>
		public static int AttachCurrentThread() { return 0; }
		public static int PushLocalFrame(int capacity) { return 0; }
		public static IntPtr PopLocalFrame(IntPtr result) { return IntPtr.Zero; }
	}
}
