/*
 * Stores a bindable ButtonSide value on a rounded content view, with LeftButton as the default.
 */
using System.IO;
using MagnuM.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MagnuM.Controls
{
    /// <summary>
    /// Rounded border whose ButtonSide tells which side of a button pair it belongs to.
    /// </summary>
    public class MainButtonBorderContentView : RoundedContentView
    {
        /// <summary>
        /// Bindings to this property default to OneWay, so a bound source updates the view, but
        /// values set here do not flow back to the source.
        /// </summary>
        public static readonly BindableProperty ButtonSideProperty = BindableProperty.Create("ButtonSide",
                                                                   typeof(EMainButtonSide),
                                                                   typeof(MainButtonBorderContentView),
                                                                   EMainButtonSide.LeftButton,
                                                                   BindingMode.OneWay);

        public EMainButtonSide ButtonSide
        {
            // Returns LeftButton until a value is set or bound.
            get { return (EMainButtonSide)GetValue(ButtonSideProperty); }
            set { SetValue(ButtonSideProperty, value); }
        }

        public MainButtonBorderContentView()
        {
        }
    }
}
