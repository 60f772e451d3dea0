// Stand-in for the camera library's binding (IO.FotoapparatLib.Preview): the frame peer, which the
// camera host makes for each preview frame, and the processor interface that receives it.
using System;
using Android.Runtime;

namespace IO.FotoapparatLib.Preview
{
	public interface IFrameProcessor
	{
		void Process (Frame frame);
	}

	[Register ("io/fotoapparat/preview/Frame", DoNotGenerateAcw=true)]
	public class Frame : Java.Lang.Object
	{
		protected Frame (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Frame (byte [] image, int width, int height)
			: base (JNIEnv.NewRef (new io.fotoapparat.preview.Frame (image, width, height)), JniHandleOwnership.TransferLocalRef)
		{
		}
	}
}
