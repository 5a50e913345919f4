using Xunit;

namespace MagnuM.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The host's start (Phone.Start, as MainActivity.OnCreate) on an empty store, then again on
        /// the store holding the car added in the first run.
        /// </summary>
        [Fact]
        public void FirstPageIsTheIntroOnAFreshStoreAndThePinPageForAStoredCar()
        {
            string home;
            using (var fresh = new World())
            {
                home = fresh.Home;
                fresh.See("== IntroView");
                fresh.AddCarAndLogin(fresh.Old, pin: "");    // stops on the PIN page the add leads to
            }

            using var again = new World(servers: false, home: home);
            again.See("== PinCodeView");
        }
    }
}
