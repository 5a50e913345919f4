/*
 * Shows three numbered phone entries, bound to FirstTelephone, SecondTelephone and ThirdTelephone
 * respectively.
 */
using MagnuM.Helpers;
using MagnuM.Views;
using Xamarin.Forms;

namespace MagnuM.Controls
{
    public class ThreePhoneDetailView : OnePhoneDetailView
    {
        protected override int PhoneViewCounter => 3;
        public ThreePhoneDetailView() : base()
        {
        }
    }
}
