// Stand-in for the Java library's face detection: OpenCV's LBP frontal-face cascade run over the
// luminance plane of a frame, as OpenCV's CascadeClassifier.detectMultiScale does with its defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace io.fotoapparat.facedetector.processor
{
	static class LbpCascade
	{
		const int Window = 24;
		const double ScaleFactor = 1.1, Eps = 0.2;
		const int MinNeighbors = 3;

		// The 3×3 cells around the centre, for the code's bits from 128 down to 1.
		static readonly int [] ring = { 0, 0, 1, 0, 2, 0, 2, 1, 2, 2, 1, 2, 0, 2, 0, 1 };
		static readonly int [][] features;
		static readonly (double threshold, (int feature, int [] subset, double pass, double fail) [] weak) [] stages;

		// Read once, on first use.
		static LbpCascade ()
		{
			var cascade = XDocument.Load ("/usr/share/opencv4/lbpcascades/lbpcascade_frontalface.xml").Root.Element ("cascade");
			features = cascade.Element ("features").Elements ().Select (f => Numbers (f.Element ("rect")).Select (n => (int) n).ToArray ()).ToArray ();
			stages = cascade.Element ("stages").Elements ().Select (s => (Numbers (s.Element ("stageThreshold")) [0],
				s.Element ("weakClassifiers").Elements ().Select (w => {
					var nodes = Numbers (w.Element ("internalNodes")).Select (n => (int) n).ToArray ();
					var leaves = Numbers (w.Element ("leafValues"));
					return (nodes [2], nodes [3..], leaves [0], leaves [1]);
				}).ToArray ())).ToArray ();
		}

		static double [] Numbers (XElement e) => e.Value.Split ((char []) null, StringSplitOptions.RemoveEmptyEntries).Select (v => double.Parse (v, CultureInfo.InvariantCulture)).ToArray ();

		// The faces in a grey picture, each as x, y, width, height in pixels.
		internal static IEnumerable<int []> Detect (byte [] image, int width, int height)
		{
			var windows = new List<int []> ();
			for (double factor = 1; ; factor *= ScaleFactor) {
				int w = (int) Math.Round (width / factor), h = (int) Math.Round (height / factor);
				if (w <= Window || h <= Window)
					break;
				var sum = Integral (image, width, height, w, h);
				int step = factor > 2 ? 1 : 2, size = (int) Math.Round (Window * factor);
				for (int y = 0; y < h - Window; y += step)
					for (int x = 0; x < w - Window; x += step)
						if (Passes (sum, w + 1, x, y))
							windows.Add (new [] { (int) Math.Round (x * factor), (int) Math.Round (y * factor), size, size });
			}
			return Group (windows);
		}

		// The integral image of the picture scaled bilinearly to w × h.
		static int [] Integral (byte [] image, int width, int height, int w, int h)
		{
			var sum = new int [(w + 1) * (h + 1)];
			double fx = (double) width / w, fy = (double) height / h;
			for (int y = 0; y < h; y++) {
				double sy = Math.Clamp ((y + 0.5) * fy - 0.5, 0, height - 1), ay = sy - (int) sy;
				int y0 = (int) sy * width, y1 = Math.Min ((int) sy + 1, height - 1) * width, row = 0;
				for (int x = 0; x < w; x++) {
					double sx = Math.Clamp ((x + 0.5) * fx - 0.5, 0, width - 1), ax = sx - (int) sx;
					int x0 = (int) sx, x1 = Math.Min (x0 + 1, width - 1);
					row += (int) Math.Round ((image [y0 + x0] * (1 - ax) + image [y0 + x1] * ax) * (1 - ay) + (image [y1 + x0] * (1 - ax) + image [y1 + x1] * ax) * ay);
					sum [(y + 1) * (w + 1) + x + 1] = sum [y * (w + 1) + x + 1] + row;
				}
			}
			return sum;
		}

		static bool Passes (int [] sum, int stride, int x, int y)
		{
			foreach (var (threshold, weak) in stages) {
				double total = 0;
				foreach (var (feature, subset, pass, fail) in weak) {
					int code = Code (sum, stride, x, y, features [feature]);
					total += (subset [code >> 5] & (1 << (code & 31))) != 0 ? pass : fail;
				}
				if (total < threshold)
					return false;
			}
			return true;
		}

		static int Code (int [] sum, int stride, int x, int y, int [] rect)
		{
			int Cell (int column, int row)
			{
				int left = x + rect [0] + column * rect [2], top = (y + rect [1] + row * rect [3]) * stride, bottom = top + rect [3] * stride;
				return sum [bottom + left + rect [2]] - sum [top + left + rect [2]] - sum [bottom + left] + sum [top + left];
			}
			int centre = Cell (1, 1), code = 0;
			for (int bit = 0; bit < 8; bit++)
				if (Cell (ring [2 * bit], ring [2 * bit + 1]) >= centre)
					code |= 128 >> bit;
			return code;
		}

		// As OpenCV's groupRectangles: similar windows join one group, groups of more than
		// MinNeighbors give their mean, and one that lies inside a group with more windows goes.
		static IEnumerable<int []> Group (List<int []> windows)
		{
			var label = Enumerable.Range (0, windows.Count).ToArray ();
			int Root (int i) => label [i] == i ? i : label [i] = Root (label [i]);
			for (int i = 0; i < windows.Count; i++)
				for (int j = 0; j < i; j++)
					if (Similar (windows [i], windows [j]))
						label [Root (i)] = Root (j);
			var groups = windows.Select ((r, i) => (r, i)).GroupBy (p => Root (p.i), p => p.r).Where (g => g.Count () > MinNeighbors)
				.Select (g => (count: g.Count (), rect: Enumerable.Range (0, 4).Select (k => (int) Math.Round (g.Average (r => r [k]))).ToArray ())).ToList ();
			return groups.Where (a => !groups.Any (b => b.count > a.count && Inside (a.rect, b.rect))).Select (a => a.rect);
		}

		static bool Similar (int [] a, int [] b)
		{
			double delta = Eps * (Math.Min (a [2], b [2]) + Math.Min (a [3], b [3])) * 0.5;
			return Math.Abs (a [0] - b [0]) <= delta && Math.Abs (a [1] - b [1]) <= delta
				&& Math.Abs (a [0] + a [2] - b [0] - b [2]) <= delta && Math.Abs (a [1] + a [3] - b [1] - b [3]) <= delta;
		}

		static bool Inside (int [] a, int [] b)
		{
			int dx = (int) (b [2] * Eps), dy = (int) (b [3] * Eps);
			return a [0] >= b [0] - dx && a [1] >= b [1] - dy && a [0] + a [2] <= b [0] + b [2] + dx && a [1] + a [3] <= b [1] + b [3] + dy;
		}
	}
}
