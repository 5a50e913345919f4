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
        /// The registered name is "ButtonSide", which matches the CLR property, so bindings and
        /// styles must use ButtonSide and not the field's name.
        /// </summary>
        public static readonly BindableProperty CornersProperty = BindableProperty.Create("ButtonSide",
                                                                   typeof(EMainButtonSide),
                                                                   typeof(MainButtonBorderContentView),
                                                                   EMainButtonSide.LeftButton,
                                                                   BindingMode.OneWay);

        public EMainButtonSide ButtonSide
        {
            get { return (EMainButtonSide)GetValue(CornersProperty); }
            set { SetValue(CornersProperty, value); }
        }

        public MainButtonBorderContentView()
        {
        }
    }
}
