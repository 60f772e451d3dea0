// Stand-in for Java.Interop, the JNI layer under Mono.Android: peer members that call the stand-in
// Java classes by their encoded member names ("name.(signature)return"), and EventHelper.
using System;
using Android.Runtime;

namespace Java.Interop
{
	public struct JniObjectReference
	{
		public JniObjectReference (IntPtr handle) => Handle = handle;

		public IntPtr Handle { get; }
	}

	public struct JniArgumentValue
	{
		IntPtr l;

		public JniArgumentValue (IntPtr l) => this.l = l;
	}

	public interface IJavaPeerable
	{
		JniObjectReference PeerReference { get; }
	}

	public sealed class JniType
	{
		internal JniType (string name) => PeerReference = new JniObjectReference (JNIEnv.NewRef (JNIEnv.FindClass (name)));

		public JniObjectReference PeerReference { get; }
	}

	public class JniPeerMembers
	{
		public JniPeerMembers (string jniPeerTypeName, Type managedPeerType)
		{
			JniPeerType = new JniType (jniPeerTypeName);
			ManagedPeerType = managedPeerType;
			InstanceMethods = new JniInstanceMethods (this);
			StaticMethods = new JniStaticMethods (this);
			StaticFields = new JniStaticFields (this);
		}

		public JniType JniPeerType { get; }
		public Type ManagedPeerType { get; }
		public JniInstanceMethods InstanceMethods { get; }
		public JniStaticMethods StaticMethods { get; }
		public JniStaticFields StaticFields { get; }

		Type JavaClass => (Type) JNIEnv.Resolve (JniPeerType.PeerReference.Handle);

		unsafe object Call (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
		{
			int dot = encodedMember.IndexOf ('.');
			// Only the member name and the number of arguments in the signature pick the method.
			// Overloads with equal counts and the return type go unchecked, unlike JNI's
			// GetMethodID, which matches the full signature.
			var method = JNIEnv.GetMethod (JavaClass, encodedMember [..dot], encodedMember [(dot + 1)..]);
			return JNIEnv.Invoke (method, JNIEnv.Resolve (self?.PeerReference.Handle ?? IntPtr.Zero), (IntPtr*) parameters);
		}

		public sealed class JniInstanceMethods
		{
			readonly JniPeerMembers members;

			internal JniInstanceMethods (JniPeerMembers members) => this.members = members;

			public unsafe void InvokeVirtualVoidMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => members.Call (encodedMember, self, parameters);

			public unsafe JniObjectReference InvokeVirtualObjectMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => new (JNIEnv.NewRef (members.Call (encodedMember, self, parameters)));

			/// <summary>
			/// Reflection dispatches virtually, so an override in a subclass would run here. JNI's
			/// nonvirtual call runs the named class's own method instead.
			/// </summary>
			public unsafe float InvokeNonvirtualSingleMethod (string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (float) members.Call (encodedMember, self, parameters);
		}

		public sealed class JniStaticMethods
		{
			readonly JniPeerMembers members;

			internal JniStaticMethods (JniPeerMembers members) => this.members = members;

			public unsafe JniObjectReference InvokeObjectMethod (string encodedMember, JniArgumentValue* parameters) => new (JNIEnv.NewRef (members.Call (encodedMember, null, parameters)));
		}

		public sealed class JniStaticFields
		{
			readonly JniPeerMembers members;

			internal JniStaticFields (JniPeerMembers members) => this.members = members;

			public JniObjectReference GetObjectValue (string encodedMember) => new (JNIEnv.NewRef (members.JavaClass.GetField (encodedMember [..encodedMember.IndexOf ('.')]).GetValue (null)));
		}
	}

	// Joins a listener event to the Java listener: one implementor, handed to Java with the first
	// handler and taken back when its last handler goes.
	public static class EventHelper
	{
		public static void AddEventHandler<TInterface, TImplementor> (ref WeakReference implementor, Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
			where TImplementor : Java.Lang.Object, TInterface
		{
			if (implementor?.Target is not TImplementor target) {
				target = creator ();
				implementor = new WeakReference (target);
				setListener (target);
			}
			add (target);
		}

		public static void RemoveEventHandler<TInterface, TImplementor> (ref WeakReference implementor, Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
			where TImplementor : Java.Lang.Object, TInterface
		{
			if (implementor?.Target is not TImplementor target)
				return;
			remove (target);
			if (empty (target)) {
				unsetListener (target);
				implementor = null;
			}
		}
	}
}
