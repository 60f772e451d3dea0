// Stand-in for Mono.Android's Java.Lang.Object, the managed peer of a Java object, and for
// Android.Content.Context, the app's context.
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
	public class Object : IJavaObject, IJavaPeerable, IDisposable
	{
		IntPtr handle;

		// A managed object made in C# gets a Java object of its own.
		public Object () => SetHandle (JNIEnv.NewJavaPeer (GetType ()), JniHandleOwnership.TransferLocalRef);

		public Object (IntPtr handle, JniHandleOwnership transfer) => SetHandle (handle, transfer);

		void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			handle = JNIEnv.NewGlobalRef (value);
			if (transfer == JniHandleOwnership.TransferLocalRef)
				JNIEnv.DeleteLocalRef (value);
			JNIEnv.Bind (handle, this);
		}

		public IntPtr Handle => handle;

		JniObjectReference IJavaPeerable.PeerReference => new (handle);

		public virtual JniPeerMembers JniPeerMembers => null;

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual Type ThresholdType => GetType ();

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => GetObject<T> (handle, transfer);

		// The peer already bound to the Java object when it is a T; else a new one, through the
		// invoker that an interface's Register attribute names.
		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero)
				return null;
			if (JNIEnv.PeerOf (handle) is T peer) {
				if (transfer == JniHandleOwnership.TransferLocalRef)
					JNIEnv.DeleteLocalRef (handle);
				return peer;
			}
			var type = typeof (T);
			if (type.IsInterface)
				type = type.Assembly.GetType (type.GetCustomAttribute<RegisterAttribute> ().Connector.Replace ('/', '+'), true);
			return (T) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions, null, new object [] { handle, transfer }, null);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (handle == IntPtr.Zero)
				return;
			JNIEnv.Unbind (handle, this);
			JNIEnv.DeleteGlobalRef (handle);
			handle = IntPtr.Zero;
		}
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
	}
}
