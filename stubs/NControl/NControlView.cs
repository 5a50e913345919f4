// Stand-in for NControl's NControlView: a ContentView whose drawing function runs on a canvas that draws nowhere.
using System;
using System.Collections.Generic;
using NGraphics;
using Xamarin.Forms;
using Brush = NGraphics.Brush;
using Rect = NGraphics.Rect;

namespace NControl.Abstractions
{
    public class NControlView : ContentView
    {
        public Action<ICanvas, Rect> DrawingFunction { get; set; }

        /// <summary>
        /// Redraws at once: runs DrawingFunction on a canvas that draws nowhere, over the view's bounds.
        /// </summary>
        public void Invalidate()
        {
            DrawingFunction?.Invoke(new NowhereCanvas(), new Rect(0, 0, Width, Height));
        }

        public virtual bool TouchesBegan(IEnumerable<NGraphics.Point> points)
        {
            return false;
        }

        private class NowhereCanvas : ICanvas
        {
            public void DrawEllipse(Rect frame, Pen pen = null, Brush brush = null)
            {
            }
        }
    }
}
