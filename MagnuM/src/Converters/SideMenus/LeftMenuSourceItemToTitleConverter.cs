/*
 * Maps each left menu command to its localized title from the General string resources, through
 * the Convert override of MenuSourceItemConverter for ECarExecuteCommand values. It covers the
 * same set of commands as LeftMenuSourceItemToImageSourceConverter, so the two converters give
 * each menu item both its title and its icon.
 */
namespace MagnuM.Converters.SideMenus
{
    using System;

    using MagnuM.Enums;
    using Strings = MagnuM.Resources.Strings;

    /// <summary>
    /// Gives the left menu title for a command.
    /// </summary>
    public sealed class LeftMenuSourceItemToTitleConverter : MenuSourceItemConverter<ECarExecuteCommand>
    {
        #region Переопределённые методы

        /// <summary>
        /// Each On/Off pair gets two titles, so the text names the action the item would send. The
        /// case list must stay in step with the icon converter: a command added to one needs a case
        /// in the other, or that converter throws for it.
        /// </summary>
        protected override string Convert(ECarExecuteCommand val)
        {
            switch (val)
            {
                case ECarExecuteCommand.AHJOn:
                    return Strings.General.SideMenuAHJOn;
                case ECarExecuteCommand.AHJOff:
                    return Strings.General.SideMenuAHJOff;

                case ECarExecuteCommand.BlockEngine:
                    return Strings.General.SideMenuBlockEngine;

                case ECarExecuteCommand.UnblockEngine:
                    return Strings.General.SideMenuUnblockEngine;

                // All three additional channels share one title, so the icon is what tells them
                // apart in the menu.
                case ECarExecuteCommand.AdditionalChannel_1_On:
                case ECarExecuteCommand.AdditionalChannel_2_On:
                case ECarExecuteCommand.AdditionalChannel_3_On:
                    return Strings.General.SideMenuAdditionalChannelOn;

                case ECarExecuteCommand.AdditionalChannel_1_Off:
                case ECarExecuteCommand.AdditionalChannel_2_Off:
                case ECarExecuteCommand.AdditionalChannel_3_Off:
                    return Strings.General.SideMenuAdditionalChannelOff;

                // OpenTrunk is the only command here with no On/Off counterpart, so it has a
                // single title in every state.
                case ECarExecuteCommand.OpenTrunk:
                    return Strings.General.OpenTrunk;

                case ECarExecuteCommand.AlarmOn:
                    return Strings.General.SideMenuAlarmOn;

                case ECarExecuteCommand.AlarmOff:
                    return Strings.General.SideMenuAlarmOff;

                case ECarExecuteCommand.ServiceModeOn:
                    return Strings.General.SideMenuServiceModeOn;

                case ECarExecuteCommand.ServiceModeOff:
                    return Strings.General.SideMenuServiceModeOff;

                case ECarExecuteCommand.EnginePreheatingOn:
                    return Strings.General.EnginePrehetingOn;

                case ECarExecuteCommand.EnginePreheatingOff:
                    return Strings.General.EnginePrehetingOff;

                // Any command without a title throws; every command placed in the left menu needs
                // a case here.
                default:
                    throw new Exception("Wrong enum type");
            }
        }

        #endregion
    }
}
