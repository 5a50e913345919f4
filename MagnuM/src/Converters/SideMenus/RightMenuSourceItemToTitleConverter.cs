/*
 * Supplies the localized caption for each right side menu entry from Strings.General; it pairs
 * with the icon converter for the same EMenuItems values.
 */
namespace MagnuM.Converters.SideMenus
{
    using System;

    using MagnuM.Enums;
    using Strings = MagnuM.Resources.Strings;

    public class RightMenuSourceItemToTitleConverter : MenuSourceItemConverter<EMenuItems>
    {
        #region Переопределённые методы

        protected override string Convert(EMenuItems val)
        {
            switch (val)
            {
                case EMenuItems.Phones:
                    return Strings.General.SideMenuPhones;
                case EMenuItems.Sensors:
                    return Strings.General.SideMenuSensors;
                case EMenuItems.AppSettings:
                    // AppSettings reuses the general Settings caption rather than a
                    // side-menu-specific string.
                    return Strings.General.Settings;
                case EMenuItems.ContactUs:
                    return Strings.General.ContactUs;
                case EMenuItems.Logout:
                    return Strings.General.SideMenuLogout;
                // Any new EMenuItems member must get a caption here too, or binding it throws.
                default:
                    throw new Exception("Wrong enum type");
            }
        }

        #endregion
    }
}
