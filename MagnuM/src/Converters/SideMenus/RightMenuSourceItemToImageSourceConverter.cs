/*
 * Supplies the right side menu icon name for each EMenuItems entry through
 * MenuSourceItemConverter's typed Convert hook.
 */
namespace MagnuM.Converters.SideMenus
{
    using System;

    using MagnuM.Enums;

    public sealed class RightMenuSourceItemToImageSourceConverter : MenuSourceItemConverter<EMenuItems>
    {
        #region Переопределённые методы

        protected override string Convert(EMenuItems val)
        {
            switch (val)
            {
                case EMenuItems.Phones:
                    return "menu_phones";
                case EMenuItems.Sensors:
                    // The resource name is used exactly as spelled and must match the image asset.
                    return "menu_sensros";
                case EMenuItems.AppSettings:
                    return "menu_app_settings";
                case EMenuItems.ContactUs:
                    return "menu_app_feedback";
                case EMenuItems.Logout:
                    return "menu_exit";
                // An unlisted menu item throws, so any new EMenuItems entry needs a case here.
                default:
                    throw new Exception("Wrong enum type");
            }
        }

        #endregion
    }
}
