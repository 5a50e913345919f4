/*
 * Chooses the state bar icon for a car command, using the same scheme as the left side menu but
 * with "top_menu_" names. Each command that switches a feature on gets the plain icon, and its off
 * command gets the "_active" variant.
 */
namespace MagnuM.Converters
{
    using System;
    using System.Globalization;

    using MagnuM.Enums;

    using Xamarin.Forms;

    public class StateBarECarExecuteCommandToImageSourceConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var command = (ECarExecuteCommand)value;

            // This empty string is the result for every command without a case, including
            // BlockEngine, UnblockEngine and OpenTrunk. The state bar therefore shows no image for
            // them instead of throwing as the side menu converter does.
            string resultImageSource = "";

            // A null value throws on the cast above before reaching the switch.
            switch (command)
            {
                case ECarExecuteCommand.AHJOn:
                    resultImageSource = "top_menu_AHJ";
                    break;

                case ECarExecuteCommand.AHJOff:
                    resultImageSource = "top_menu_AHJ_active";
                    break;

                case ECarExecuteCommand.AdditionalChannel_1_On:
                    resultImageSource = "top_menu_one";
                    break;

                case ECarExecuteCommand.AdditionalChannel_1_Off:
                    resultImageSource = "top_menu_one_active";
                    break;

                case ECarExecuteCommand.AdditionalChannel_2_On:
                    resultImageSource = "top_menu_two";
                    break;

                case ECarExecuteCommand.AdditionalChannel_2_Off:
                    resultImageSource = "top_menu_two_active";
                    break;

                case ECarExecuteCommand.AdditionalChannel_3_On:
                    resultImageSource = "top_menu_three";
                    break;

                case ECarExecuteCommand.AdditionalChannel_3_Off:
                    resultImageSource = "top_menu_three_active";
                    break;

                case ECarExecuteCommand.AlarmOn:
                    resultImageSource = "top_menu_sirena";
                    break;

                case ECarExecuteCommand.AlarmOff:
                    resultImageSource = "top_menu_sirena_active";
                    break;

                case ECarExecuteCommand.ServiceModeOn:
                    resultImageSource = "top_menu_wrench";
                    break;

                case ECarExecuteCommand.ServiceModeOff:
                    resultImageSource = "top_menu_wrench_active";
                    break;
                // Preheating uses "top_menu_preheating" names here, while the side menu uses
                // "menu_heater" for the same commands.
                case ECarExecuteCommand.EnginePreheatingOn:
                    resultImageSource = "top_menu_preheating";
                    break;

                case ECarExecuteCommand.EnginePreheatingOff:
                    resultImageSource = "top_menu_preheating_active";
                    break;
                // Unlisted commands keep the empty string set above.
                default:
                    break;
            }

            return resultImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
