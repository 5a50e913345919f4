/*
 * Turns an EHistoryDescriptionType value into its localized text from the General string
 * resources. Each listed enum member maps to one resource string, and any other value falls
 * through to HistoryDescriptionUndefined. The conversion works one way only, because ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using MagnuM.Enums;
using MagnuM.Resources.Strings;
using Xamarin.Forms;

namespace MagnuM.Converters.HistoryConverters
{
    public class DescriptionTypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed EHistoryDescriptionType. Null throws on unboxing instead
            // of reaching the default branch.
            switch ((EHistoryDescriptionType)value)
            {
                case EHistoryDescriptionType.Skew:

                    return General.HistoryDescriptionSkew;

                case EHistoryDescriptionType.Kick:

                    return General.HistoryDescriptionKick;

                // The resource for Additional is named HistoryDescriptionAdditionalChanel, so a
                // search by the enum member's name alone will not find it.
                case EHistoryDescriptionType.Additional:

                    return General.HistoryDescriptionAdditionalChanel;

                case EHistoryDescriptionType.Movement:

                    return General.HistoryDescriptionMovement;

                case EHistoryDescriptionType.Move:

                    return General.HistoryDescriptionMove;

                case EHistoryDescriptionType.EngineBlocked:

                    return General.HistoryDescriptionEngineBlocked;

                case EHistoryDescriptionType.EngineUnblocked:

                    return General.HistoryDescriptionEngineUnblocked;

                case EHistoryDescriptionType.AntiHiJackOn:

                    return General.HistoryDescriptionAntiHiJackOn;

                case EHistoryDescriptionType.AntiHiJackOff:

                    return General.HistoryDescriptionAntiHiJackOff;

                case EHistoryDescriptionType.RemoteAlarmStart:

                    return General.HistoryDescriptionRemoteAlarmStart;

                case EHistoryDescriptionType.Hood:

                    return General.HistoryDescriptionHood;

                case EHistoryDescriptionType.Door:

                    return General.HistoryDescriptionDoor;

                case EHistoryDescriptionType.Trunk:

                    return General.HistoryDescriptionTrunk;

                case EHistoryDescriptionType.AkumOff:

                    return General.HistoryDescriptionAkumOff;

                case EHistoryDescriptionType.Ignition:

                    return General.HistoryDescriptionIgnition;

                case EHistoryDescriptionType.Drag:

                    return General.HistoryDescriptionDrag;

                case EHistoryDescriptionType.ParkingOff:

                    return General.HistoryDescriptionParkingOff;

                // Unlisted members, and numeric values that match no member, land here and show
                // the undefined text.
                default:

                    return General.HistoryDescriptionUndefined;
            }
        }

        /// <summary>
        /// Converting text back to the enum is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
