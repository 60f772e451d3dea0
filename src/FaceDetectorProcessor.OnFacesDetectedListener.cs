/*
 * Defines the faces-detected callback in both directions. IOnFacesDetectedListenerInvoker wraps a
 * Java listener so managed code can call it. Its static n_ callback lets Java call a managed
 * listener with the detected face list. IOnFacesDetectedListenerImplementor is the Java-visible
 * listener behind the Builder's FacesDetected event: each callback raises one
 * FacesDetectedEventArgs to its Handler, with the builder as sender.
 */
using System;
using Android.Runtime;
using Java.Interop;
using System.Collections.Generic;

namespace IO.FotoapparatLib.FaceDetectorLib.Processors
{
	public partial class FaceDetectorProcessor
	{
		/// <summary>
		/// Event data for FacesDetected; Faces is the list passed to the callback, stored as given.
		/// </summary>
		public class FacesDetectedEventArgs : EventArgs
		{
			IList<Rectangle> faces;

			public FacesDetectedEventArgs(IList<Rectangle> faces)
			{
				this.faces = faces;
			}

			public IList<Rectangle> Faces => faces;
		}

		[global::Android.Runtime.Register ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener", DoNotGenerateAcw=true)]
		public abstract partial class OnFacesDetectedListener : Java.Lang.Object
		{
			private static JniPeerMembers _members = new JniPeerMembers ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener", typeof (OnFacesDetectedListener));

			/// <summary>
			/// Internal, so no code outside this assembly can derive from the class.
			/// </summary>
			internal OnFacesDetectedListener ()
			{
			}

			[Register("NULL")]
			public static global::IO.FotoapparatLib.FaceDetectorLib.Processors.FaceDetectorProcessor.IOnFacesDetectedListener Null {
				get {
					const string __id = "NULL.Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener;";
					// Reads the Java static field on each access and takes ownership of the
					// returned local reference.
					var __v = _members.StaticFields.GetObjectValue (__id);
					return Java.Lang.Object.GetObject<IOnFacesDetectedListener> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
		}

		[Register ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener", "", "IO.FotoapparatLib.FaceDetectorLib.Processors.FaceDetectorProcessor/IOnFacesDetectedListenerInvoker")]
		public partial interface IOnFacesDetectedListener : IJavaObject, IDisposable
		{
			[Register ("onFacesDetected", "(Ljava/util/List;)V", "GetOnFacesDetected_Ljava_util_List_Handler:IO.FotoapparatLib.FaceDetectorLib.Processors.FaceDetectorProcessor/IOnFacesDetectedListenerInvoker, Fotoapparat.FaceDetector")]
			void OnFacesDetected (IList<Rectangle> faces);
		}

		[global::Android.Runtime.Register ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener", DoNotGenerateAcw=true)]
		internal partial class IOnFacesDetectedListenerInvoker : Java.Lang.Object, IOnFacesDetectedListener
		{
			internal static readonly JniPeerMembers _members = new JniPeerMembers ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener", typeof (IOnFacesDetectedListenerInvoker));

			/// <summary>
			/// Global reference to the wrapped object's runtime class, taken in the constructor and
			/// released in Dispose; method IDs are looked up against it.
			/// </summary>
			IntPtr class_ref;
			static Delegate cb_onFacesDetected_Ljava_util_List_;
			/// <summary>
			/// Method ID looked up on the first OnFacesDetected call and reused afterwards.
			/// </summary>
			IntPtr id_onFacesDetected_Ljava_util_List_;

			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			public static IOnFacesDetectedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return Java.Lang.Object.GetObject<IOnFacesDetectedListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Runs before the base constructor, so a handle that is not a Java listener throws
				// InvalidCastException and no wrapper is built.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "io.fotoapparat.facedetector.processor.FaceDetectorProcessor.OnFacesDetectedListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				// Zeroing the field means a repeated Dispose does not delete the same global
				// reference twice.
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnFacesDetectedListenerInvoker (IntPtr handle, JniHandleOwnership transfer)
				: base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference; it is promoted to a global one so it
				// outlives this call, and then the local one is freed.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static Delegate GetOnFacesDetected_Ljava_util_List_Handler ()
			{
				if (cb_onFacesDetected_Ljava_util_List_ == null)
					cb_onFacesDetected_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnFacesDetected_Ljava_util_List_);
				return cb_onFacesDetected_Ljava_util_List_;
			}

			static void n_OnFacesDetected_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_faces)
			{
				var __this = Java.Lang.Object.GetObject<IOnFacesDetectedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the Java list as IList<Rectangle>; DoNotTransfer because the Java caller
				// keeps ownership of both references.
				var faces = JavaList<Rectangle>.FromJniHandle (native_faces, JniHandleOwnership.DoNotTransfer);
				__this.OnFacesDetected (faces);
			}

			public unsafe void OnFacesDetected (IList<Rectangle> faces)
			{
				if (id_onFacesDetected_Ljava_util_List_ == IntPtr.Zero)
					id_onFacesDetected_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "onFacesDetected", "(Ljava/util/List;)V");
				// Converts the managed list to a Java list; that local reference is deleted after
				// the call, so repeated callbacks do not pile up local references.
				IntPtr native_faces = JavaList<Rectangle>.ToLocalJniHandle (faces);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_faces);
				JNIEnv.CallVoidMethod (Handle, id_onFacesDetected_Ljava_util_List_, __args);
				JNIEnv.DeleteLocalRef (native_faces);
			}
		}
	}

	public partial class FaceDetectorProcessor
	{
		[global::Android.Runtime.Register ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener", DoNotGenerateAcw=true)]
		[global::System.Obsolete ("Use the 'OnFacesDetectedListener' type. This type will be removed in a future release.")]
		public abstract class OnFacesDetectedListenerConsts : OnFacesDetectedListener
		{
			/// <summary>
			/// A private constructor on an abstract class leaves no way to create an instance from
			/// outside this class.
			/// </summary>
			private OnFacesDetectedListenerConsts ()
			{
			}
		}

		[Register ("mono/io/fotoapparat/facedetector/processor/FaceDetectorProcessor_OnFacesDetectedListenerImplementor")]
		internal sealed partial class IOnFacesDetectedListenerImplementor : Java.Lang.Object, IOnFacesDetectedListener {
			/// <summary>
			/// The object given as sender to each handler; the Builder passes itself.
			/// </summary>
			object sender;

			public IOnFacesDetectedListenerImplementor (object sender)
				: base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/io/fotoapparat/facedetector/processor/FaceDetectorProcessor_OnFacesDetectedListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				// StartCreateInstance supplies the Java object for the base constructor, and
				// FinishCreateInstance completes it with the "()V" constructor.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Interop.IJavaPeerable)(this)).PeerReference.Handle, "()V");
				this.sender = sender;
			}

			/// <summary>
			/// Multicast delegate that all FacesDetected subscribers are combined into.
			/// </summary>
			public System.EventHandler<FaceDetectorProcessor.FacesDetectedEventArgs> Handler;

			public void OnFacesDetected (global::System.Collections.Generic.IList<Rectangle> faces)
			{
				// Copying Handler first means a handler removed on another thread between the null
				// check and the call cannot cause a NullReferenceException.
				var __h = Handler;
				if (__h != null)
					__h (sender, new FaceDetectorProcessor.FacesDetectedEventArgs (faces));
			}

			internal static bool __IsEmpty (IOnFacesDetectedListenerImplementor value)
			{
				// Lets the event's remove accessor tell when the last handler is gone.
				return value.Handler == null;
			}
		}
	}
}
