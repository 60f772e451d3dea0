// Stand-in for the Java classes behind the JNI names: the face detector library
// (io.fotoapparat.facedetector) and the camera library's io.fotoapparat.preview.Frame.
using System.Collections;

namespace io.fotoapparat.preview
{
	public class Frame
	{
		// The NV21 image of a camera preview: width × height bytes of luminance, then the chroma.
		public readonly byte [] image;
		public readonly int width, height;

		public Frame (byte [] image, int width, int height)
		{
			this.image = image;
			this.width = width;
			this.height = height;
		}
	}
}

namespace io.fotoapparat.facedetector
{
	public sealed class Rectangle
	{
		readonly float x, y, width, height;

		public Rectangle (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float getX () => x;
		public float getY () => y;
		public float getWidth () => width;
		public float getHeight () => height;
	}
}

namespace io.fotoapparat.facedetector.processor
{
	public class FaceDetectorProcessor
	{
		readonly OnFacesDetectedListener listener;

		FaceDetectorProcessor (OnFacesDetectedListener listener) => this.listener = listener;

		public static Builder with (object context) => new Builder ();

		public void processFrame (io.fotoapparat.preview.Frame frame)
		{
			var faces = new ArrayList ();
			foreach (var r in LbpCascade.Detect (frame.image, frame.width, frame.height))
				faces.Add (new Rectangle ((float) r [0] / frame.width, (float) r [1] / frame.height, (float) r [2] / frame.width, (float) r [3] / frame.height));
			listener.onFacesDetected (faces);
		}

		public class Builder
		{
			OnFacesDetectedListener onFacesDetectedListener = OnFacesDetectedListener.NULL;

			public Builder listener (OnFacesDetectedListener listener)
			{
				onFacesDetectedListener = listener ?? OnFacesDetectedListener.NULL;
				return this;
			}

			public FaceDetectorProcessor build () => new FaceDetectorProcessor (onFacesDetectedListener);
		}

		public interface OnFacesDetectedListener
		{
			static readonly OnFacesDetectedListener NULL = new Nothing ();

			void onFacesDetected (IList faces);

			sealed class Nothing : OnFacesDetectedListener
			{
				public void onFacesDetected (IList faces)
				{
				}
			}
		}
	}
}
