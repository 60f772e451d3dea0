/*
 * Wraps the Java frame processor that detects faces. A processor comes from With(context) followed
 * by Builder.Build. Frames reach it through Process, which this class implements for
 * IFrameProcessor and forwards to ProcessFrame, which invokes the Java processFrame. The static n_
 * callback routes Java calls of processFrame on a managed subclass back into the virtual
 * ProcessFrame.
 */
using System;
using Android.Runtime;
using Android.Content;
using Java.Interop;
using Java.Lang;
using IO.FotoapparatLib.Preview;
using Object = Java.Lang.Object;

namespace IO.FotoapparatLib.FaceDetectorLib.Processors 
{
	[global::Android.Runtime.Register ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor", DoNotGenerateAcw=true)]
	public partial class FaceDetectorProcessor : Object, IFrameProcessor
	{
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("io/fotoapparat/facedetector/processor/FaceDetectorProcessor", typeof (FaceDetectorProcessor));

		static global::System.Delegate cb_processFrame_Lio_fotoapparat_preview_Frame_;

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java processor, such as the one Builder.Build
		/// returns.
		/// </summary>
		protected FaceDetectorProcessor (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public void Process (Frame frame)
		{
			// Forwards to the virtual ProcessFrame, so an override also handles frames given
			// through IFrameProcessor.
			ProcessFrame (frame);
		}

		static global::System.Delegate GetProcessFrame_Lio_fotoapparat_preview_Frame_Handler ()
		{
			if (cb_processFrame_Lio_fotoapparat_preview_Frame_ == null)
				cb_processFrame_Lio_fotoapparat_preview_Frame_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ProcessFrame_Lio_fotoapparat_preview_Frame_);
			return cb_processFrame_Lio_fotoapparat_preview_Frame_;
		}

		static void n_ProcessFrame_Lio_fotoapparat_preview_Frame_ (IntPtr jnienv, IntPtr native__this, IntPtr native_frame)
		{
			// DoNotTransfer because the Java caller keeps ownership of both references.
			var __this = Object.GetObject<FaceDetectorProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var frame = Object.GetObject<Frame> (native_frame, JniHandleOwnership.DoNotTransfer);
			__this.ProcessFrame (frame);
		}

		[Register ("processFrame", "(Lio/fotoapparat/preview/Frame;)V", "GetProcessFrame_Lio_fotoapparat_preview_Frame_Handler")]
		public virtual unsafe void ProcessFrame (Frame frame)
		{
			const string __id = "processFrame.(Lio/fotoapparat/preview/Frame;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null frame is passed to Java as null.
			__args [0] = new JniArgumentValue ((frame == null) ? IntPtr.Zero : frame.Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Returns a Java builder for the given context; a null context is passed to Java as null,
		/// and the wrapper takes over the result's local reference.
		/// </summary>
		[Register ("with", "(Landroid/content/Context;)Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$Builder;", "")]
		public static unsafe Builder With (Context context)
		{
			const string __id = "with.(Landroid/content/Context;)Lio/fotoapparat/facedetector/processor/FaceDetectorProcessor$Builder;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			return Object.GetObject<Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}
}
