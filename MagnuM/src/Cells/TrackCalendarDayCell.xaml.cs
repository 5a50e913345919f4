/*
 * A calendar day cell, built as a grid, that holds bindable values for a date, a display mode, an
 * active flag and a command. When the mode changes, the cell creates a drawing view behind its
 * XAML content if it has none yet, then asks that view to redraw. The view's drawing routine reads
 * the current mode and draws a filled circle, an outlined circle or a transparent shape.
 */
using MagnuM.Enums;
using MagnuM.Helpers;
using NControl.Abstractions;
using NControl.Controls;
using NGraphics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Brush = NGraphics.Brush;
using Rect = NGraphics.Rect;

namespace MagnuM.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackCalendarDayCell : Grid
    {
        public TrackCalendarDayCell()
        {
            InitializeComponent();
        }

        private NControlView _circleDrawArea = null;

        #region - Binding Properties -

        /// <summary>
        /// One-way date with default DateTime.MinValue and no change callback, so setting it does
        /// not trigger a redraw.
        /// </summary>
        public static readonly BindableProperty DayProperty = BindableProperty.Create(
            nameof(Day),
            typeof(DateTime),
            typeof(TrackCalendarDayCell),
            default(DateTime),
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);

        public DateTime Day
        {
            get => (DateTime)GetValue(DayProperty);
            set => SetValue(DayProperty, value);
        }

        public static readonly BindableProperty CellModeProperty = BindableProperty.Create(
            nameof(CellMode),
            typeof(ETrackCalendarCellMode),
            typeof(TrackCalendarDayCell),
            ETrackCalendarCellMode.Default,
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                if (o == n) { return; }
                TrackCalendarDayCell cell = (TrackCalendarDayCell)b;
                // The drawing view is created the first time the mode changes, not in the
                // constructor, and is then reused for every later change.
                if (cell._circleDrawArea == null)
                {
                    cell._circleDrawArea = new NControlView()
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Margin = CELL_MARGIN,
                        DrawingFunction = cell.CircleAreaDrawingFunction
                    };
                    // Inserting at index 0 puts the circle first among the children, so the
                    // content declared in XAML draws on top of it.
                    cell.Children.Insert(0, cell._circleDrawArea);
                }
                // Invalidate makes the view call CircleAreaDrawingFunction again, which reads the
                // new CellMode.
                cell._circleDrawArea.Invalidate();
            },
            null,
            null,
            null);
        public ETrackCalendarCellMode CellMode
        {
            get => (ETrackCalendarCellMode)GetValue(CellModeProperty);
            set => SetValue(CellModeProperty, value);
        }

        /// <summary>
        /// The 3-unit inset on every side keeps the circle away from the cell's edges.
        /// </summary>
        private static readonly Thickness CELL_MARGIN = new Thickness(3);

        private void CircleAreaDrawingFunction(ICanvas canvas, Rect rect)
        {
            // Fits the largest square centred in the area; for a 40x30 rect, size is 30, x is 5
            // and y is 0.
            double size = Math.Min(rect.Width, rect.Height);
            double x = (rect.Width - size) / 2;
            double y = (rect.Height - size) / 2;

            Rect rec = new Rect(x, y, size, size);
            Pen borderPen = null;

            Brush brush = new SolidBrush(Color.Transparent.ToNColor());
            if (CellMode == ETrackCalendarCellMode.Current)
            {
                brush = new SolidBrush(StyleManager.GetAppResource<Color>("sunYellow").ToNColor());
            }
            else if (CellMode == ETrackCalendarCellMode.Selection)
            {
                // Shrinks the square by 2 on each side, so a 30 square becomes 26 at offset 2,
                // which keeps the 2-unit outline inside the original square.
                rec = new Rect(rec.X + 2, rec.Y + 2, rec.Width-4, rec.Height-4);
                // A null brush leaves the circle unfilled, so only the yellow outline shows.
                brush = null;
                borderPen = new Pen(StyleManager.GetAppResource<Color>("sunYellow").ToNColor(),2);
            }

            // In Default or any other mode, the fill is transparent and there is no pen, so
            // nothing visible is drawn.
            canvas.DrawEllipse(rec, borderPen, brush);
        }

        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
            nameof(IsActive),
            typeof(bool),
            typeof(TrackCalendarDayCell),
            false,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        /// <summary>
        /// Holds an ICommand that is null by default, for bindings to use; nothing shown in this
        /// class invokes it.
        /// </summary>
        public static readonly BindableProperty CellTapCommandProperty = BindableProperty.Create(
            nameof(CellTapCommand),
            typeof(System.Windows.Input.ICommand),
            typeof(TrackCalendarDayCell),
            null,
            BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        public System.Windows.Input.ICommand CellTapCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(CellTapCommandProperty);
            set => SetValue(CellTapCommandProperty, value);
        }
        #endregion
    }
}
