/*
 * Lays a placeholder label over a bordered multi-line editor, hides the label whenever the editor
 * holds text, and pushes typed text into the two-way Text property. The label binds to this
 * control for PlaceHolder, while the editor binds through its inherited context. Both font sizes
 * follow FontSizeForEntryPlaceHolder.
 */
using Xamarin.Forms;

namespace MagnuM.Controls
{

    public class EditorForSendRequest : ContentView
    {
        #region Property
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(EditorForSendRequest), default(string), BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(EditorForSendRequest), default(string));
        public string PlaceHolder
        {
            get { return (string)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }

        public static readonly BindableProperty FontSizeForEntryPlaceHolderProperty = BindableProperty.Create(nameof(FontSizeForEntryPlaceHolder), typeof(double), typeof(EditorForSendRequest), 0.0);
        public double FontSizeForEntryPlaceHolder
        {
            get { return (double)GetValue(FontSizeForEntryPlaceHolderProperty); }
            set { SetValue(FontSizeForEntryPlaceHolderProperty, value); }
        }
        #endregion


        ExtendedBorderEditor _emptyEditor;
        Label _label;

        public EditorForSendRequest()
        {
            // The colour keys are read from the app's resources at construction, so they must
            // already be defined there when this control is created.
            _emptyEditor = new ExtendedBorderEditor()
            {
                BackgroundColor = Color.Transparent,
                TextColor = (Color)Application.Current.Resources["white"],
                BorderColor = (Color)Application.Current.Resources["cloudyBlue"],
                TintColor = (Color)Application.Current.Resources["AzureEntryCursorColor"],
                Keyboard = Keyboard.Text,
                CornerRadius = 5,
                HasBorder = true
            };
            // No source is given, so this path resolves against the editor's inherited
            // BindingContext rather than against this control.
            _emptyEditor.SetBinding(Entry.TextProperty, nameof(Text));
            _emptyEditor.TextChanged += EmptyEditorTextChanged;
            var grid = new Grid();
            // InputTransparent lets taps on the placeholder reach the editor underneath, and the
            // 8-unit translation moves the text inside the border.
            _label = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)Application.Current.Resources["ColorSystemTitleStateBar"],
                BindingContext = this,
                InputTransparent = true,
                TranslationX=8,
                TranslationY=8
            };
            _label.SetBinding(Label.TextProperty, nameof(PlaceHolder));
            grid.Children.Add(_emptyEditor);
            grid.Children.Add(_label);
            Content = grid;
        }

        /// <summary>
        /// Only a change of FontSizeForEntryPlaceHolder resizes the children, and the label gets 4
        /// more than the editor, so a value of 14 gives editor text 14 and placeholder 18.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == FontSizeForEntryPlaceHolderProperty.PropertyName)
            {
                _emptyEditor.FontSize = FontSizeForEntryPlaceHolder;
                _label.FontSize = FontSizeForEntryPlaceHolder + 4;
            }
        }

        /// <summary>
        /// Shows the placeholder only for null or empty text, then copies the editor text into Text
        /// so a two-way binding sees each edit.
        /// </summary>
        private void EmptyEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(_emptyEditor.Text))
            {
                _label.IsVisible = true;
            }
            else
            {
                _label.IsVisible = false;
            }
            Text = _emptyEditor.Text;
        }
    }
}
