// The camera host's part: builds a face detector processor and hands it each picture named on the
// command line as a camera frame, printing the faces that come back.
using System;
using System.IO;
using Android.Content;
using IO.FotoapparatLib.FaceDetectorLib.Processors;
using IO.FotoapparatLib.Preview;
using StbImageSharp;

public static class Program
{
	public static void Main (string [] args)
	{
		var processor = FaceDetectorProcessor.With (new Context ())
			.Listener (new FaceDetectorProcessor.FacesDetectedListener (faces => {
				if (faces.Count == 0)
					Console.WriteLine ("  no faces found");
				foreach (var face in faces)
					Console.WriteLine ($"  face at x {face.X:0.000}, y {face.Y:0.000}, width {face.Width:0.000}, height {face.Height:0.000}");
			}))
			.Build ();
		foreach (var path in args) {
			Console.WriteLine (path);
			((IFrameProcessor) processor).Process (ToFrame (path));
		}
	}

	// An NV21 frame of the picture: its grey values as the luminance plane, then neutral chroma.
	public static Frame ToFrame (string path)
	{
		var picture = ImageResult.FromMemory (File.ReadAllBytes (path), ColorComponents.Grey);
		var nv21 = new byte [picture.Data.Length + (picture.Width + 1) / 2 * ((picture.Height + 1) / 2) * 2];
		picture.Data.CopyTo (nv21, 0);
		Array.Fill (nv21, (byte) 128, picture.Data.Length, nv21.Length - picture.Data.Length);
		return new Frame (nv21, picture.Width, picture.Height);
	}
}
