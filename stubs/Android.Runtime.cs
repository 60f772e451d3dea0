// Stand-in for Mono.Android's Android.Runtime and for the Java VM behind JNI. Java objects are the C#
// objects of the stand-in Java classes (stubs/Java.cs), held behind IntPtr handles; a JNI class name
// resolves to the C# class of that name, with '/' and '$' read as '.' and '+'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.All)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) => Name = name;

		public RegisterAttribute (string name, string signature, string connector) : this (name) => Connector = connector;

		public string Name { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }

	public interface IJavaObject
	{
		IntPtr Handle { get; }
	}

	public struct JValue
	{
		IntPtr l;

		public JValue (IntPtr l) => this.l = l;
	}

	public static class JNINativeWrapper
	{
		// On a device the wrapper hands a managed exception on to Java; here Java is managed code too.
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	public static class JNIEnv
	{
		// Local and global references, and method ids, are handles into this table.
		static readonly Dictionary<IntPtr, object> refs = new ();
		static readonly ConditionalWeakTable<object, Java.Lang.Object> peers = new ();
		static long last;

		internal static IntPtr NewRef (object value)
		{
			lock (refs) {
				if (value == null)
					return IntPtr.Zero;
				refs [(IntPtr) (++last)] = value;
				return (IntPtr) last;
			}
		}

		internal static object Resolve (IntPtr handle)
		{
			lock (refs)
				return handle == IntPtr.Zero ? null : refs.TryGetValue (handle, out var value) ? value : throw new ArgumentException ($"JNI ERROR: invalid reference {handle}");
		}

		// A Java object stays bound to its first peer, as one made for a managed object calls that one.
		internal static void Bind (IntPtr handle, Java.Lang.Object peer) => peers.TryAdd (Resolve (handle), peer);

		internal static void Unbind (IntPtr handle, Java.Lang.Object peer)
		{
			if (PeerOf (handle) == peer)
				peers.Remove (Resolve (handle));
		}

		internal static Java.Lang.Object PeerOf (IntPtr handle) => peers.TryGetValue (Resolve (handle), out var peer) ? peer : null;

		internal static Type FindClass (string jniName) => typeof (JNIEnv).Assembly.GetType (jniName.Replace ('/', '.').Replace ('$', '+'), true);

		internal static MethodInfo GetMethod (Type type, string name, string signature)
		{
			int arity = 0;
			for (int i = 1; signature [i] != ')'; i++, arity++) {
				while (signature [i] == '[')
					i++;
				if (signature [i] == 'L')
					i = signature.IndexOf (';', i);
			}
			return type.GetMethods ().Concat (type.GetInterfaces ().SelectMany (t => t.GetMethods ()))
				.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length == arity) ?? throw new MissingMethodException (type.FullName, name + signature);
		}

		// Arguments are object references: JValue and JniArgumentValue hold one handle each.
		internal static unsafe object Invoke (MethodInfo method, object self, IntPtr* args)
		{
			var values = new object [method.GetParameters ().Length];
			for (int i = 0; i < values.Length; i++)
				values [i] = Resolve (args [i]);
			return method.Invoke (self, BindingFlags.DoNotWrapExceptions, null, values, null);
		}

		// The Java object of a managed object: it implements the Java interface that the Register
		// attribute of its managed interface names, and reaches managed code through that
		// interface's connectors.
		internal static IntPtr NewJavaPeer (Type managedType)
		{
			var java = managedType.GetInterfaces ().Select (i => i.GetCustomAttribute<RegisterAttribute> ()?.Name).Where (n => n != null).Select (FindClass).FirstOrDefault ();
			return NewRef (java == null ? new object () : DispatchProxy.Create (java, typeof (ManagedCallable)));
		}

		internal class ManagedCallable : DispatchProxy
		{
			protected override object Invoke (MethodInfo method, object [] args)
			{
				var peer = peers.TryGetValue (this, out var p) ? p : throw new InvalidOperationException ("no managed peer");
				var jniType = method.DeclaringType.FullName.Replace ('.', '/').Replace ('+', '$');
				var connector = peer.GetType ().GetInterfaces ()
					.Where (i => i.GetCustomAttribute<RegisterAttribute> ()?.Name == jniType)
					.SelectMany (i => i.GetMethods ()).Select (m => m.GetCustomAttribute<RegisterAttribute> ())
					.First (r => r?.Name == method.Name).Connector.Split (':');
				var getHandler = Type.GetType (connector [1].Replace ('/', '+'), true).GetMethod (connector [0], BindingFlags.Static | BindingFlags.NonPublic);
				var handles = args.Prepend (this).Select (NewRef).ToList ();
				try {
					((Delegate) getHandler.Invoke (null, null)).DynamicInvoke (handles.Prepend (IntPtr.Zero).Cast<object> ().ToArray ());
				} finally {
					handles.ForEach (DeleteLocalRef);
				}
				// The listener methods bound here return void.
				return null;
			}
		}

		public static IntPtr NewGlobalRef (IntPtr handle) => NewRef (Resolve (handle));

		public static void DeleteGlobalRef (IntPtr handle)
		{
			lock (refs)
				refs.Remove (handle);
		}

		public static void DeleteLocalRef (IntPtr handle) => DeleteGlobalRef (handle);

		public static IntPtr ToLocalJniHandle (IJavaObject value) => value == null ? IntPtr.Zero : NewGlobalRef (value.Handle);

		public static bool IsInstanceOf (IntPtr handle, IntPtr klass) => ((Type) Resolve (klass)).IsInstanceOfType (Resolve (handle));

		public static string GetClassNameFromInstance (IntPtr handle) => Resolve (handle).GetType ().FullName.Replace ('+', '$');

		public static IntPtr GetObjectClass (IntPtr handle) => NewRef (Resolve (handle).GetType ());

		public static IntPtr GetMethodID (IntPtr klass, string name, string signature) => NewRef (GetMethod ((Type) Resolve (klass), name, signature));

		public static unsafe void CallVoidMethod (IntPtr handle, IntPtr methodID, JValue* args) => Invoke ((MethodInfo) Resolve (methodID), Resolve (handle), (IntPtr*) args);

		// Allocates the Java object of the class that a managed type registers under that name.
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static IntPtr StartCreateInstance (string jniClassName, string signature) =>
			NewJavaPeer (Assembly.GetCallingAssembly ().GetTypes ().First (t => t.GetCustomAttribute<RegisterAttribute> (false)?.Name == jniClassName));

		// The constructor ()V of a managed type's Java class has nothing more to do.
		public static void FinishCreateInstance (IntPtr handle, string signature) => Resolve (handle);
	}

	// A view of a Java list (an ArrayList here) whose items come back as managed peers.
	[Register ("java/util/ArrayList", DoNotGenerateAcw=true)]
	public class JavaList<T> : Java.Lang.Object, IList<T> where T : class, IJavaObject
	{
		JavaList (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		IList Items => (IList) JNIEnv.Resolve (Handle);

		public static JavaList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => handle == IntPtr.Zero ? null : new JavaList<T> (handle, transfer);

		public static IntPtr ToLocalJniHandle (IList<T> items) => items == null ? IntPtr.Zero : JNIEnv.NewRef (new ArrayList (items.Select (ToJava).ToArray ()));

		static object ToJava (T item) => item == null ? null : JNIEnv.Resolve (item.Handle);

		public T this [int index] {
			get => GetObject<T> (JNIEnv.NewRef (Items [index]), JniHandleOwnership.TransferLocalRef);
			set => Items [index] = ToJava (value);
		}

		public int Count => Items.Count;
		public bool IsReadOnly => false;
		public void Add (T item) => Items.Add (ToJava (item));
		public void Clear () => Items.Clear ();
		public bool Contains (T item) => IndexOf (item) >= 0;
		public int IndexOf (T item) => Items.IndexOf (ToJava (item));
		public void Insert (int index, T item) => Items.Insert (index, ToJava (item));
		public void RemoveAt (int index) => Items.RemoveAt (index);

		public bool Remove (T item)
		{
			int index = IndexOf (item);
			if (index >= 0)
				RemoveAt (index);
			return index >= 0;
		}

		public void CopyTo (T [] array, int arrayIndex)
		{
			foreach (var item in this)
				array [arrayIndex++] = item;
		}

		public IEnumerator<T> GetEnumerator ()
		{
			for (int i = 0; i < Count; i++)
				yield return this [i];
		}

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	public class XAPeerMembers : Java.Interop.JniPeerMembers
	{
		public XAPeerMembers (string jniPeerTypeName, Type managedPeerType) : base (jniPeerTypeName, managedPeerType)
		{
		}
	}
}
