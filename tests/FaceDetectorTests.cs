/*
 * xUnit tests drive the binding end to end. A processor built from the fluent builder receives
 * frames that the example's ToFrame makes from sample photos. The faces found come back through
 * the managed listener as rectangles given as fractions of the picture's size. The photo with the
 * player must give a face near the spot OpenCV finds, and the building photo must give none. Other
 * tests cover the builder's fluent returns, the invoker over a Java listener, the refusal of a
 * handle of the wrong class, the event form of the listener and the example's printed output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Runtime;
using IO.FotoapparatLib.FaceDetectorLib;
using IO.FotoapparatLib.FaceDetectorLib.Processors;
using IO.FotoapparatLib.Preview;
using Xunit;

public class FaceDetectorTests
{
	const string Photos = "/usr/share/doc/opencv-doc/examples/data/";

	// What OpenCV finds in messi5.jpg, the player's face.
	static bool IsTheFace (Rectangle face) =>
		Math.Abs (face.X - 0.416) < 0.02 && Math.Abs (face.Y - 0.278) < 0.02 && Math.Abs (face.Width - 0.064) < 0.02 && Math.Abs (face.Height - 0.102) < 0.02;

	// The faces that a processor built as the example builds it gives for a photo.
	static IList<Rectangle> Faces (string photo)
	{
		// Stays null if the listener never runs.
		IList<Rectangle> found = null;
		IFrameProcessor processor = FaceDetectorProcessor.With (new Context ())
			.Listener (new FaceDetectorProcessor.FacesDetectedListener (faces => found = faces))
			.Build ();
		processor.Process (Program.ToFrame (Photos + photo));
		return found;
	}

	[Fact]
	public void BuilderHandsListenersToJavaAndBuildsAProcessor ()
	{
		var builder = FaceDetectorProcessor.With (new Context ());
		Assert.Same (builder, builder.Listener (new FaceDetectorProcessor.FacesDetectedListener (null)));
		Assert.Same (builder, builder.Listener (null));
		// A nonzero handle means Build produced a Java processor behind the managed one.
		Assert.NotEqual (IntPtr.Zero, builder.Build ().Handle);
	}

	[Fact]
	public void InvokersCallTheJavaListenerWithAJavaList ()
	{
		var faces = Faces ("messi5.jpg");
		var nothing = FaceDetectorProcessor.OnFacesDetectedListener.Null;
		Assert.Same (nothing, FaceDetectorProcessor.OnFacesDetectedListener.Null);
		Assert.Null (Record.Exception (() => nothing.OnFacesDetected (faces)));

		IList<Rectangle> received = null;
		var listener = new FaceDetectorProcessor.FacesDetectedListener (f => received = f);
		// The invoker wraps the listener's Java handle without taking ownership of it. Calling it
		// goes out through Java and back into the managed action, and the faces must arrive with
		// the same coordinates.
		new FaceDetectorProcessor.IOnFacesDetectedListenerInvoker (listener.Handle, JniHandleOwnership.DoNotTransfer).OnFacesDetected (faces);
		Assert.Equal (faces.Select (f => (f.X, f.Y, f.Width, f.Height)), received.Select (f => (f.X, f.Y, f.Width, f.Height)));
	}

	[Fact]
	public void AHandleThatIsNoListenerIsRefusedByTheInvoker ()
	{
		var builder = FaceDetectorProcessor.With (new Context ());
		// The builder's Java object is no listener, so wrapping its handle as one must throw, and
		// the message must name the Java class it found.
		var e = Assert.Throws<InvalidCastException> (() => Java.Lang.Object.GetObject<FaceDetectorProcessor.IOnFacesDetectedListener> (builder.Handle, JniHandleOwnership.DoNotTransfer));
		Assert.Contains ("FaceDetectorProcessor$Builder", e.Message);
	}

	[Fact]
	public void ExamplePrintsTheFacesOfEachPicture ()
	{
		var output = new StringWriter ();
		Console.SetOut (output);
		Program.Main (new [] { Photos + "messi5.jpg", Photos + "building.jpg" });
		// The output needs at least one face line for messi5.jpg near x 0.40 to 0.43 and y 0.26 to
		// 0.29, and only the no-faces line for building.jpg, at the very end.
		Assert.Matches (@"messi5\.jpg\n(  face at .*\n)*  face at x 0\.4[0-3]\d, y 0\.2[6-9]\d.*\n(  face at .*\n)*.*building\.jpg\n  no faces found\n$", output.ToString ());
	}

	[Fact]
	public void ProcessingAFrameGivesTheFacesInIt ()
	{
		Assert.Contains (Faces ("messi5.jpg"), IsTheFace);
		Assert.Empty (Faces ("building.jpg"));
	}

	[Fact]
	public void ProcessorsWithoutAnActionProcessFrames ()
	{
		var frame = Program.ToFrame (Photos + "messi5.jpg");
		// Both a null listener and a listener wrapping a null action must let a frame be processed
		// without throwing.
		foreach (var listener in new [] { null, new FaceDetectorProcessor.FacesDetectedListener (null) })
			Assert.Null (Record.Exception (() => FaceDetectorProcessor.With (new Context ()).Listener (listener).Build ().Process (frame)));
	}

	[Fact]
	public void FacesDetectedEventGivesTheFacesWithTheBuilderAsSender ()
	{
		var builder = FaceDetectorProcessor.With (new Context ());
		var events = new List<(object sender, IList<Rectangle> faces)> ();
		builder.FacesDetected += (sender, e) => events.Add ((sender, e.Faces));
		var processor = builder.Build ();
		processor.Process (Program.ToFrame (Photos + "messi5.jpg"));
		processor.Process (Program.ToFrame (Photos + "building.jpg"));
		// One event per processed frame, in order, including the frame with no faces.
		Assert.Equal (2, events.Count);
		// The sender is the builder the handler was added to, not the processor that Build
		// returned.
		Assert.All (events, e => Assert.Same (builder, e.sender));
		Assert.Contains (events [0].faces, IsTheFace);
		Assert.Empty (events [1].faces);
	}
}
