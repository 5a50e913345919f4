/*
 * Maps the ECarExecuteCommand held by a main button to its localized label from General. The
 * result starts as the literal "default", and each listed command overwrites it. Unlisted commands
 * therefore show that literal text rather than a resource. Only Convert works; ConvertBack throws,
 * so bindings must be one way.
 */
using System;
using System.Globalization;
using MagnuM.Resources.Strings;

using Xamarin.Forms;
using MagnuM.Enums;

namespace MagnuM.Converters.MainButtonConverters
{
    internal class MainButtonStateToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ECarExecuteCommand; null throws here on unboxing.
            var state = (ECarExecuteCommand)value;

            string resource = "default";

            switch (state)
            {
                case ECarExecuteCommand.AlarmOn:
                    resource = General.AlarmOn;
                    break;
                case ECarExecuteCommand.AlarmOff:
                    resource = General.AlarmOff;
                    break;
                case ECarExecuteCommand.CloseCentralLock:
                    resource = General.CloseCZ;
                    break;
                case ECarExecuteCommand.OpenCentralLock:
                    resource = General.OpenCZ;
                    break;
                case ECarExecuteCommand.OpenTrunk:
                    resource = General.OpenTrunk;
                    break;
                case ECarExecuteCommand.StartEngine:
                    resource = General.StartEngine;
                    break;
                case ECarExecuteCommand.StopEngine:
                    resource = General.StopEngine;
                    break;
                case ECarExecuteCommand.UnblockEngine:
                    resource = General.UnblockEngine;
                    break;
                case ECarExecuteCommand.Force:
                    resource = General.Force;
                    break;
                case ECarExecuteCommand.Unforce:
                    resource = General.Unforce;
                    break;
                case ECarExecuteCommand.ServiceModeOff:
                    resource = General.ServiceModeOff;
                    break;
                case ECarExecuteCommand.CancelReforce:
                    resource = General.CancelReforce;
                    break;
                // CancelStartEngine has text here, but MainButtonStateToImageSourceConverter has
                // no case for it, so that converter returns its fallback image for this command.
                case ECarExecuteCommand.CancelStartEngine:
                    resource = General.CancelStartEngine;
                    break;
                // Leaves "default" in place for any command value that has no case above.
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
