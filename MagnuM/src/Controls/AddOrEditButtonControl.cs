/*
 * Shows either an Add button or a Change button above a Delete button, chosen by the bindable
 * Mode, and forwards taps to the AddCommand, EditCommand or DeleteCommand the host binds. Each
 * build method clears the stack and creates fresh buttons whose commands bind back to this
 * control, so a host only sets Mode and the commands. Changing Mode after construction goes
 * through OnModeSourceChanged, which rebuilds the children.
 */
using System;
using System.Windows.Input;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Resources.Strings;
using Strings = MagnuM.Resources.Strings;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class AddOrEditButtonControl: StackLayout
    {
        #region Property
        /// <summary>
        /// Defaults to Add, and the change callback runs only when the value actually differs, so
        /// setting Add on a new control builds nothing new.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(nameof(Mode), typeof(EViewMode), typeof(AddOrEditButtonControl), EViewMode.Add, propertyChanged: OnModeSourceChanged);
        public EViewMode Mode
        {
            get => (EViewMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public static readonly BindableProperty AddCommandProperty = BindableProperty.Create(nameof(AddCommand), typeof(ICommand), typeof(AddOrEditButtonControl));
        public ICommand AddCommand
        {
            get => (ICommand)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        public static readonly BindableProperty EditCommandProperty = BindableProperty.Create(nameof(EditCommand), typeof(ICommand), typeof(AddOrEditButtonControl));
        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand), typeof(AddOrEditButtonControl));
        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }
        #endregion

        /// <summary>
        /// Mode still holds its default Add when the constructor runs, so a new control starts with
        /// the Add button, and a later Edit value rebuilds it through OnModeSourceChanged.
        /// </summary>
        public AddOrEditButtonControl()
        {
            if (Mode == EViewMode.Edit)
                BuildEditButton();
            else
                BuildAddButton();
        }

        void BuildAddButton()
        {
            // Clearing first makes a mode switch replace the Edit pair instead of adding beside
            // it.
            Children.Clear();
            var save = new Button
            {
                Style = StyleManager.GetAppResource<Style>(nameof(StyleManager.DefaultButtonStyle)),
                Text = Strings.General.Add,
                Margin = new Thickness(30, 0, 30, 0)
            };
            // Binds to this control's AddCommand property, whatever the inherited context names it.
            save.SetBinding(Button.CommandProperty, new Binding(nameof(AddCommand), source: this));
            Children.Add(save);
        }

        void BuildEditButton()
        {
            Children.Clear();
            // The bottom margin of 10 keeps Change apart from the Delete button stacked below it.
            var save = new Button
            {
                Style = StyleManager.GetAppResource<Style>(nameof(StyleManager.DefaultButtonStyle)),
                Text = Strings.General.Change,
                Margin = new Thickness(30, 0, 30, 10)
            };
            // Like the Add button, this binds to this control's EditCommand.
            save.SetBinding(Button.CommandProperty, new Binding(nameof(EditCommand), source: this));
            var delete = new Button
            {
                Style = StyleManager.GetAppResource<Style>(nameof(StyleManager.DefaultButtonStyle)),
                BackgroundColor = StyleManager.GetAppResource<Color>("tomato"),
                Text = Strings.General.Delete,
                Margin = new Thickness(30, 0, 30, 0)
            };
            // Delete uses the same source-bound pattern, so all three commands resolve against
            // this control's properties.
            delete.SetBinding(Button.CommandProperty, new Binding(nameof(DeleteCommand), source: this));
            Children.Add(save);
            Children.Add(delete);
        }

        /// <summary>
        /// Rebuilds the children for the new mode: Edit gives the Change and Delete pair, and every
        /// other value gives the Add button.
        /// </summary>
        static void OnModeSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                // If bindable is not this control, the cast gives null, the call throws, and the
                // catch below leaves the children as they were.
                var view = bindable as AddOrEditButtonControl;

                if ((EViewMode)newValue == EViewMode.Edit)
                    view.BuildEditButton();
                else
                    view.BuildAddButton();
            }
            catch (NullReferenceException)
            { }
        }
    }
}
