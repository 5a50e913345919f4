/*
 * Supplies the left side menu icon name for a car command through MenuSourceItemConverter's typed
 * Convert hook.
 */
namespace MagnuM.Converters.SideMenus
{
    using System;

    using MagnuM.Enums;

    public sealed class LeftMenuSourceItemToImageSourceConverter : MenuSourceItemConverter<ECarExecuteCommand>
    {
        #region Переопределённые методы

        protected override string Convert(ECarExecuteCommand val)
        {
            // Each command that switches a feature on maps to the plain icon, and its matching off
            // or unblock command maps to the "_active" variant. For example, AlarmOn gives
            // "menu_sirena" and AlarmOff gives "menu_sirena_active". So the item that turns a
            // feature off carries the highlighted icon.
            switch (val)
            {
                case ECarExecuteCommand.AHJOn:
                    return "menu_AHJ";
                case ECarExecuteCommand.AHJOff:
                    return "menu_AHJ_active";

                case ECarExecuteCommand.BlockEngine:
                    return "menu_block_engine";

                case ECarExecuteCommand.UnblockEngine:
                    return "menu_block_engine_active";

                case ECarExecuteCommand.AdditionalChannel_1_On:
                    return "menu_one";

                case ECarExecuteCommand.AdditionalChannel_1_Off:
                    return "menu_one_active";

                case ECarExecuteCommand.AdditionalChannel_2_On:
                    return "menu_two";

                case ECarExecuteCommand.AdditionalChannel_2_Off:
                    return "menu_two_active";

                case ECarExecuteCommand.AdditionalChannel_3_On:
                    return "menu_three";

                case ECarExecuteCommand.AdditionalChannel_3_Off:
                    return "menu_three_active";

                case ECarExecuteCommand.OpenTrunk:
                    // OpenTrunk has no paired command, so it maps straight to the active icon.
                    return "menu_open_trunk_active";

                case ECarExecuteCommand.AlarmOn:
                    return "menu_sirena";

                case ECarExecuteCommand.AlarmOff:
                    return "menu_sirena_active";

                case ECarExecuteCommand.ServiceModeOn:
                    return "menu_wrench";

                case ECarExecuteCommand.ServiceModeOff:
                    return "menu_wrench_active";

                case ECarExecuteCommand.EnginePreheatingOn:
                    return "menu_heater";

                case ECarExecuteCommand.EnginePreheatingOff:
                    return "menu_heater_active";

                // Commands not listed, unlike in the state bar converter, throw here, so each
                // command shown in this menu needs a case.
                default:
                    throw new Exception("Wrong enum type!");
            }
        }

        #endregion
    }
}
