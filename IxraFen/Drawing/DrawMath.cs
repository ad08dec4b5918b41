/*
 * Geometry helpers for drawing: the angle between two points in degrees, a point rotated about
 * another point, and bitmap rotation. The two shorter RotateImage overloads use the image centre
 * as the pivot and pass on to the five-argument form. That form either keeps the source size or
 * grows the canvas to fit the rotated image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace IxraFen.Drawing {

	public static class DrawMath {
		// Constant for converting between radians and degrees
		private const double Rad2Deg = 180.0 / Math.PI;

		// Constant for converting between degrees and radians
		private const double Deg2Rad = Math.PI / 180.0;

		/// <summary>
		/// Y is taken as start minus end, so a point above and to the right of start on screen
		/// gives a positive angle: start (0,0) and end (10,-10) give Atan2(10,10) = 45.
		/// </summary>
		public static double Angle(PointF start, PointF end) {
			return Math.Atan2(start.Y - end.Y, end.X - start.X) * DrawMath.Rad2Deg;
		}

		public static double DegreeToRadian(double angle) {
			return Math.PI * angle / 180.0;
		}

		/// <summary>
		/// Moves O so that offset becomes the origin, applies the rotation matrix, then moves it
		/// back. With O (2,1), offset (1,1) and angle 90, the relative point (1,0) becomes (0,1),
		/// so the result is (1,2).
		/// </summary>
		public static PointF Rotate(int angle, PointF O, PointF offset) {
			//rotate point of an angle around defined center
			double radOfAngle = DegreeToRadian(angle);
			O = new PointF(O.X - offset.X, O.Y - offset.Y);
			PointF rO = new PointF((float)(O.X * Math.Cos(radOfAngle) - O.Y * Math.Sin(radOfAngle)), (float)(O.X * Math.Sin(radOfAngle) + O.Y * Math.Cos(radOfAngle)));
			rO = new PointF(rO.X + offset.X, rO.Y + offset.Y);
			return rO;
		}

		public static Bitmap RotateImage(Image image, float angle) {
			float rotateAtX = image.Width / 2;
			float rotateAtY = image.Height / 2;
			bool bNoClip = false;
			return RotateImage(image, rotateAtX, rotateAtY, angle, bNoClip);
		}

		public static Bitmap RotateImage(Image image, float angle, bool bNoClip) {
			float rotateAtX = image.Width / 2;
			float rotateAtY = image.Height / 2;
			return RotateImage(image, rotateAtX, rotateAtY, angle, bNoClip);
		}

		public static Bitmap RotateImage(Image image, float rotateAtX, float rotateAtY, float angle, bool bNoClip) {
			int new_width, new_height;
			int dx;
			int dy;
			// With bNoClip the canvas is sized to the rotated bounding box and truncated to int. A
			// 100x50 image at 90 degrees gives 50x100, with dx -25 and dy 25 to recentre it.
			if(bNoClip) {
				double a = image.Width, b = image.Height, w = Math.Abs(angle) % 180, tur_w;
				if(w <= 90) {
					tur_w = 0.0174532925 * w;
					double sinus = Math.Sin(tur_w), cosinus = Math.Cos(tur_w);
					new_width = (int)(b * sinus + a * cosinus);
					new_height = (int)(a * sinus + b * cosinus);
					dx = (new_width - image.Width) / 2;
					dy = (new_height - image.Height) / 2;

				} else {
					// Past 90 degrees the width and height terms swap. The bounding box repeats every
					// 180 degrees, so the angle is reduced below 180 first.
					w -= 90;
					tur_w = 0.0174532925 * w;
					double sinus = Math.Sin(tur_w), cosinus = Math.Cos(tur_w);
					new_width = (int)(a * sinus + b * cosinus);
					new_height = (int)(b * sinus + a * cosinus);
					dx = (new_width - image.Width) / 2;
					dy = (new_height - image.Height) / 2;
				}
			} else {
				new_width = image.Width;
				new_height = image.Height;
				dx = 0;
				dy = 0;
			}
			Bitmap returnBitmap = new Bitmap(new_width, new_height);

			returnBitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			Graphics g = Graphics.FromImage(returnBitmap);
			// The rotation pivot is shifted by the same dx and dy used to place the image, so the
			// drawing stays centred on a resized canvas.
			g.TranslateTransform(rotateAtX + dx, rotateAtY + dy);
			g.RotateTransform(angle);
			g.TranslateTransform(-rotateAtX - dx, -rotateAtY - dy);
			g.DrawImage(image, new PointF(dx, dy));
			g.Dispose();

			return returnBitmap;
		}

	}
}
