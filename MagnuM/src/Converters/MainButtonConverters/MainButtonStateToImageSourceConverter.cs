/*
 * Picks the image name for a main button from its ECarExecuteCommand. Listed commands get a
 * resource name without a file extension. Anything else keeps the fallback "shape.png", which does
 * carry an extension. MainButtonStateToDescriptionConverter switches on the same enum, so a new
 * command needs a case in both converters to get both a text and an image.
 */
using System;
using System.Globalization;
using MagnuM.Enums;
using Xamarin.Forms;

namespace MagnuM.Converters.MainButtonConverters
{
    internal class MainButtonStateToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ECarExecuteCommand; null throws on unboxing.
            var state = (ECarExecuteCommand)value;

            // This fallback is returned for unlisted commands, for example CancelStartEngine and
            // any value outside the enum.
            string resource = "shape.png";

            switch (state)
            {
                case ECarExecuteCommand.AlarmOn:
                    resource = "main_buttons_turn_on_alarm";
                    break;
                case ECarExecuteCommand.AlarmOff:
                    resource = "main_buttons_turn_off_alarm";
                    break;
                case ECarExecuteCommand.CloseCentralLock:
                    resource = "main_buttons_C_Z_lock";
                    break;
                case ECarExecuteCommand.OpenCentralLock:
                    resource = "main_buttons_C_Z_unlock";
                    break;
                case ECarExecuteCommand.Force:
                    resource = "main_buttons_lock";
                    break;
                case ECarExecuteCommand.Unforce:
                    resource = "main_buttons_unlock";
                    break;
                case ECarExecuteCommand.OpenTrunk:
                    resource = "main_buttons_open_trunk";
                    break;
                case ECarExecuteCommand.StartEngine:
                    resource = "main_buttons_start_engine";
                    break;
                case ECarExecuteCommand.StopEngine:
                    resource = "main_buttons_start_engine_active";
                    break;
                case ECarExecuteCommand.UnblockEngine:
                    resource = "menu_block_engine_active";
                    break;
                case ECarExecuteCommand.ServiceModeOff:
                    resource = "main_buttons_wrench";
                    break;
                case ECarExecuteCommand.CancelReforce:
                    resource = "main_buttons_autoreturn";
                    break;
                default:
                    break;
            }

            return resource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
