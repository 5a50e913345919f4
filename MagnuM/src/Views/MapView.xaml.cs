/*
 * XAML-backed view deriving from BaseContentView, whose constructor only loads its markup.
 */
namespace MagnuM.Views {
    public partial class MapView : BaseContentView {
        /// <summary>
        /// InitializeComponent, generated from the paired XAML, builds the declared controls.
        /// </summary>
        public MapView () => InitializeComponent();
    }
}
