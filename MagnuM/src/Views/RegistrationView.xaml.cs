namespace MagnuM.Views
{
    public partial class RegistrationView : BaseContentPage
    {
        public RegistrationView()
        {
            // Builds the XAML-declared layout; named elements are usable only after this.
            InitializeComponent();

        }
    }
}
