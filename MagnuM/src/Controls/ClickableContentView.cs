/*
 * Makes any content tappable by adding one tap recognizer in the constructor, which forwards each
 * tap to the bindable Command and passes CommandParameter to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    /// <summary>
    /// Content view whose tap runs Command with CommandParameter.
    /// </summary>
    public class ClickableContentView : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(ClickableContentView));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(ClickableContentView));

        public event EventHandler<IEnumerable<NGraphics.Point>> OnTouchesBegan;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);

            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);

            set => SetValue(CommandParameterProperty, value);
        }

        public ClickableContentView()
        {
            // The lambda reads Command and CommandParameter at each tap rather than when the
            // recognizer is made, so values bound later still apply. With no Command bound, a tap
            // does nothing, and CanExecute is never checked before Execute.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Command?.Execute(CommandParameter)) });
        }
    }
}
