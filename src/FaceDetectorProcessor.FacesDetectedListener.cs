/*
 * Adapts a plain Action to the faces-detected listener interface, so a lambda can be passed to
 * Builder.Listener.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace IO.FotoapparatLib.FaceDetectorLib.Processors
{
	public partial class FaceDetectorProcessor
	{
		public sealed class FacesDetectedListener : Java.Lang.Object, IOnFacesDetectedListener
		{
			private readonly Action<IList<Rectangle>> _onFacesDetectedAction;

			public FacesDetectedListener (Action<IList<Rectangle>> onFacesDetectedAction)
			{
				_onFacesDetectedAction = onFacesDetectedAction;
			}

			public void OnFacesDetected (IList<Rectangle> faces)
			{
				// A null action is allowed; the call is then skipped.
				_onFacesDetectedAction?.Invoke (faces);
			}
		}
	}
}
