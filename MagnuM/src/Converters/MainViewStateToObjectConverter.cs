/*
 * Returns one of four configurable objects depending on which EMainViewState the main view is in,
 * so one binding can drive any property (a margin, a color, a visibility) from the menu state.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;

    using Xamarin.Forms;

    public class MainViewStateToObjectConverter : IValueConverter
    {
        /// <summary>
        /// Each of these properties is returned unchanged by Convert; a property left unset yields
        /// null for its state.
        /// </summary>
        public object AllMenuClosedObj { get; set; }

        public object StateBarOpenObj { get; set; }

        public object LeftMenuOpenObj { get; set; }

        public object RightMenuOpenObj { get; set; }

        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = (EMainViewState)value;
            // Every named state has a case; an undefined numeric value reaches default and throws
            // a plain Exception, and a null value throws on the cast above.
            switch (state)
            {
                case EMainViewState.AllMenuClosed:
                    return this.AllMenuClosedObj;

                case EMainViewState.LeftMenuOpen:
                    return this.LeftMenuOpenObj;

                case EMainViewState.RightMenuOpen:
                    return this.RightMenuOpenObj;

                case EMainViewState.StateBarOpen:
                    return this.StateBarOpenObj;

                default:
                    throw new Exception("Wrong enum type");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
