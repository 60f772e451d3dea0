/*
 * Wraps the Java face-detector builder so managed code can set a faces-detected listener and build
 * a FaceDetectorProcessor. Build and Listener forward to the Java methods through the shared
 * _members table. The static n_ callbacks route calls that Java makes on a managed subclass back
 * into those virtual methods. The FacesDetected event is built on Listener: its accessors keep one
 * implementor in a weak reference, so every handler shares one Java listener, and removing the
 * last handler clears it with null.
 */
using System;
using Android.Runtime;
using Android.Content;
using Java.Interop;

namespace IO.FotoapparatLib.FaceDetectorLib.Processors
{
	public partial class FaceDetectorProcessor
	{
		[Register ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$Builder", DoNotGenerateAcw=true)]
		public partial class Builder : Java.Lang.Object
		{
			/// <summary>
			/// Binds this wrapper to the Java class by its JNI name; class_ref, ThresholdClass and
			/// every method call below read from it.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor$Builder", typeof (Builder));

			/// <summary>
			/// Created on the first request by the matching Get…Handler method and reused for every
			/// later registration.
			/// </summary>
			static Delegate cb_build;
			static Delegate cb_listener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_;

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
			/// Used by the runtime to wrap an existing Java instance; transfer says whether this
			/// wrapper takes over the given reference.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer)
				: base (javaReference, transfer)
			{
			}

			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer because the Java caller still owns native__this; the result goes
				// back to Java as a new local reference.
				var __this = Java.Lang.Object.GetObject<Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}

			[Register ("build", "()Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor;", "GetBuildHandler")]
			public virtual unsafe FaceDetectorProcessor Build ()
			{
				const string __id = "build.()Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets the returned wrapper take ownership of the local reference
				// that the call produced.
				return Java.Lang.Object.GetObject<FaceDetectorProcessor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			static Delegate GetListener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_Handler ()
			{
				if (cb_listener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_ == null)
					cb_listener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Listener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_);
				return cb_listener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_;
			}

			static IntPtr n_Listener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
			{
				var __this = Java.Lang.Object.GetObject<Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var listener = Java.Lang.Object.GetObject<IOnFacesDetectedListener> (native_listener, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Listener (listener));
			}

			[Register ("listener", "(Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener;)Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$Builder;", "GetListener_Lio_fotoapparat_facedetector_processor_FaceDetectorProcessor_OnFacesDetectedListener_Handler")]
			public virtual unsafe Builder Listener (IOnFacesDetectedListener listener)
			{
				const string __id = "listener.(Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$OnFacesDetectedListener;)Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$Builder;";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener is passed to Java as null; any other listener must be a
				// Java.Lang.Object, or this cast throws InvalidCastException.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((Java.Lang.Object) listener).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Returns the builder that Java hands back, so calls can be chained.
				return Java.Lang.Object.GetObject<Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Holds the implementor shared by all FacesDetected handlers; EventHelper reads and
			/// replaces it by reference.
			/// </summary>
			WeakReference weak_implementor_Listener;

			FaceDetectorProcessor.IOnFacesDetectedListenerImplementor __CreateIOnFacesDetectedListenerImplementor ()
			{
				// The builder becomes the sender of every FacesDetectedEventArgs raised through
				// this implementor.
				return new FaceDetectorProcessor.IOnFacesDetectedListenerImplementor (this);
			}

			public event EventHandler<FaceDetectorProcessor.FacesDetectedEventArgs> FacesDetected {
				add {
					// Reuses the live implementor if there is one, else creates one and registers
					// it through Listener, then adds the handler to it.
					global::Java.Interop.EventHelper.AddEventHandler<FaceDetectorProcessor.IOnFacesDetectedListener, FaceDetectorProcessor.IOnFacesDetectedListenerImplementor> (
							ref weak_implementor_Listener,
							__CreateIOnFacesDetectedListenerImplementor,
							__v => Listener (__v),
							__h => __h.Handler += value);
				}
				remove {
					// After the handler is removed, __IsEmpty decides whether any handler is left;
					// if none is, the Java listener is reset with Listener(null).
					global::Java.Interop.EventHelper.RemoveEventHandler<FaceDetectorProcessor.IOnFacesDetectedListener, FaceDetectorProcessor.IOnFacesDetectedListenerImplementor> (
							ref weak_implementor_Listener,
							FaceDetectorProcessor.IOnFacesDetectedListenerImplementor.__IsEmpty,
							__v => Listener (null),
							__h => __h.Handler -= value);
				}
			}
		}
	}
}
