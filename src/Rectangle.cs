/*
 * Managed peer of the Java face rectangle. It holds a handle to the Java object, and each property
 * reads one float by calling the matching Java getter through the peer members registered under
 * the class's JNI name. Nothing is cached, so every read makes a new call into Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace IO.FotoapparatLib.FaceDetectorLib
{
	[global::Android.Runtime.Register ("io/fotoapparat/facedetector/Rectangle", DoNotGenerateAcw=true)]
	public sealed partial class Rectangle : Java.Lang.Object
	{
		/// <summary>
		/// Shared by all instances; it resolves the Java class once, when the type is first used,
		/// and every getter below looks up its Java method through it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("io/fotoapparat/facedetector/Rectangle", typeof (Rectangle));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java rectangle. List items handed back by the detector get their peers
		/// through this constructor. With TransferLocalRef, the handle passed in is released once a
		/// global one is taken.
		/// </summary>
		internal Rectangle (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public unsafe float X {
			[Register ("getX", "()F", "")]
			get {
				// The id is the Java method name, a dot, then its JNI signature: no arguments and
				// a float result.
				const string __id = "getX.()F";
				return _members.InstanceMethods.InvokeNonvirtualSingleMethod (__id, this, null);
			}
		}

		public unsafe float Y {
			[Register ("getY", "()F", "")]
			get {
				const string __id = "getY.()F";
				return _members.InstanceMethods.InvokeNonvirtualSingleMethod (__id, this, null);
			}
		}

		public unsafe float Width {
			[Register ("getWidth", "()F", "")]
			get {
				const string __id = "getWidth.()F";
				return _members.InstanceMethods.InvokeNonvirtualSingleMethod (__id, this, null);
			}
		}

		public unsafe float Height {
			[Register ("getHeight", "()F", "")]
			get {
				const string __id = "getHeight.()F";
				return _members.InstanceMethods.InvokeNonvirtualSingleMethod (__id, this, null);
			}
		}
	}
}
