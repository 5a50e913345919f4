/*
 * Loads an SVG once from the assembly's embedded resources and caches the parsed graphic for
 * reuse.
 */
using System;
using System.IO;
using MagnuM.Resources;
using NGraphics;
using Xamarin.Forms;

namespace MagnuM.Controls.AnimatedSvgImage
{
	public class Frame
	{
		private Graphic _graphics;

		public Frame(string path)
		{
			SvgPath = path;
		}

		public string SvgPath { get; private set; }

		public Graphic GetGraphic()
		{
			// The graphic is parsed only on the first call; if the resource is missing, the
			// exception leaves _graphics null, so the next call tries again.
			if (_graphics == null)
			{
				// SvgPath must be the embedded resource's manifest name in the assembly that
				// contains Resources.Resources.
				Stream stream = typeof(Resources.Resources).Assembly.GetManifestResourceStream(SvgPath);

				if (stream == null)
				{
					throw new Exception(string.Format("Error retrieving {0} make sure Build Action is Embedded Resource", SvgPath));
				}

				using (var streamReader = new StreamReader(stream))
				{
					var reader = new SvgReader(streamReader, 160);
					_graphics = reader.Graphic;
				}
			}

			return _graphics;
		}
	}
}
