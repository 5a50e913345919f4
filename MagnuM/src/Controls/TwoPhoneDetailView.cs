/*
 * Shows two numbered phone entries; overriding the count makes the base class build them bound to
 * FirstTelephone and SecondTelephone.
 */
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Views;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class TwoPhoneDetailView : OnePhoneDetailView
    {
        protected override int PhoneViewCounter  => 2;

        public TwoPhoneDetailView() : base()
        {
        }
    }
}
