/*
 * Holds one side-menu entry: a feature, an identifying object and a click command. Its displayed
 * title and icon name are derived from the identifying object through a converter pair chosen in
 * the constructor, one pair for the left menu and one for the right. Changing CustomTitle or IdObj
 * raises change notifications for the derived Title and IconName, so bindings to them refresh.
 */
using System;
using System.Windows.Input;
using MagnuM.Converters.SideMenus;
using MagnuM.Enums;
using Prism.Mvvm;
using Xamarin.Forms;

namespace MagnuM.Models
{
    public class MenuSourceItem : BindableBase
    {
        /// <summary>
        /// Assigned once, in the parameterized constructor, and never replaced; Title and IconName
        /// both read them.
        /// </summary>
        private readonly IValueConverter _itemToImageConv;
        private readonly IValueConverter _itemToTitleConv;

        private string _customTitle;
        private object _idObj;
        private ICommand _clickCommand;
        private EModelFeature _feature;

        /// <summary>
        /// isLeftMenu picks the left-menu or right-menu converter pair. IdObj is set through its
        /// property, so its Title and IconName notifications fire here too.
        /// </summary>
        public MenuSourceItem(EModelFeature faeture, object idObj, ICommand command, bool isLeftMenu)
        {
            Feature = faeture;
            IdObj = idObj;
            ClickCommand = command;

            if (isLeftMenu)
            {
                _itemToImageConv = new LeftMenuSourceItemToImageSourceConverter();
                _itemToTitleConv = new LeftMenuSourceItemToTitleConverter();
            }
            else
            {
                _itemToImageConv = new RightMenuSourceItemToImageSourceConverter();
                _itemToTitleConv = new RightMenuSourceItemToTitleConverter();
            }
        }

        public MenuSourceItem()
        {
        }

        public string CustomTitle
        {
            get => _customTitle;
            set
            {
                // Title depends on CustomTitle, so only a real change re-notifies Title;
                // SetProperty returns false for an equal value, and then nothing extra is raised.
                if (SetProperty(ref _customTitle, value))
                    RaisePropertyChanged(nameof(Title));
                
                
            }
        }
        public object IdObj
        {
            get => _idObj;
            set
            {
                // Title (when no custom title is set) and IconName are both converted from IdObj,
                // so each real change notifies both.
                if (SetProperty(ref _idObj, value))
                {
                    RaisePropertyChanged(nameof(Title));
                    RaisePropertyChanged(nameof(IconName));
                }
            }
        }
        public ICommand ClickCommand
        {
            get => _clickCommand;
            set => SetProperty(ref _clickCommand, value);
        }
        public EModelFeature Feature
        {
            get => _feature;
            // Set only by the constructor, and it raises no change notification.
            private set => _feature = value;
        }
        public string Title
        {
            get
            {
                // A custom title wins only if it has a non-whitespace character; for example, "  "
                // falls through to the converter result.
                if (!String.IsNullOrWhiteSpace(CustomTitle)) return CustomTitle;
                return (string)_itemToTitleConv.Convert(IdObj, typeof(string), null,
                    System.Globalization.CultureInfo.CurrentCulture);
            }
        }
        public string IconName
        {
            // Recomputed through the converter on every read; nothing is cached.
            get { return (string)_itemToImageConv.Convert(IdObj, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture); }
        }
        
    }
}
