/*
 * Drives the app on a simulated phone through `World`, reading app state on the UI thread with
 * `Phone.OnUi` and asserting on screen text. The tests cover several flows: the intro flag stored
 * across two `World` instances that share one home, demo login and commands, history from the demo
 * and from both car-server models, contact-us checks, help navigation, and the converter's text
 * for each history type. `OpenDemo`, `History`, `Send` and `Dialog` are the shared helpers.
 * Dialog-raising steps are followed by `Answer` so the next step starts with no dialog open.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using MagnuM.Converters.HistoryConverters;
using MagnuM.Enums;
using MagnuM.Models;
using MagnuM.Resources.Strings;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemSetup;
using MagnuM.ViewModels;
using Plugin.Messaging;
using Xamarin.Forms;
using Xunit;

namespace MagnuM.Tests
{
    /// <summary>
    /// Intro, demo mode, history, contact us, help.
    /// </summary>
    public class AppJobsTests
    {
        [Fact]
        public void BeginStoresTheIntroAsShownSoTheNextStartSkipsIt()
        {
            // Declared outside the first `using` block so the second `World` can be built on the
            // same home, and whatever the first run stored is what the second start reads.
            string home;
            using (var first = new World(servers: false))
            {
                home = first.Home;
                first.Begin();
                first.See("== RegistrationView");
                // The flag is read through the resolved service on the UI thread, right after
                // `Begin` has left the intro.
                Assert.True(first.Phone.OnUi(() => App.Resolve<ICarSystemsSetupsService>().IsIntroShowed));
            }

            using var second = new World(servers: false, home: home);
            // `See` returns the screen text once it shows the registration page, so the same text
            // can be checked for the intro's absence.
            string screen = second.See("== RegistrationView");
            Assert.DoesNotContain("IntroView", screen);
        }

        [Fact]
        public void DemoLogsInWithTheChosenModelAndItsCommandsChangeTheState()
        {
            using var world = new World(servers: false);
            // Answers the model prompt with "iS80", a model whose history has dates and a
            // message-type filter, as the next test shows.
            OpenDemo(world, "iS80");
            var manager = world.Phone.OnUi(() => App.Resolve<ISystemManager>());
            Assert.True(manager.IsDemo);
            Assert.Equal(EModelSystem.iS80, world.Phone.OnUi(() => manager.ModelSystem));
            Assert.Equal(General.Demo, world.Phone.OnUi(() => manager.CarName));
            world.See("] Arm");

            // The command only starts here; its task is polled for up to 5000 ms rather than read
            // through `Result` at once, which would block with no time limit.
            var force = world.Phone.OnUi(() => manager.ExecuteCommand(ECarExecuteCommand.Force));
            Assert.True(world.Phone.WaitUntil(() => force.IsCompleted, 5000));
            Assert.True(force.Result.IsSuccess);
            // A successful `Force` in demo sets the state without any server, and the main
            // button's label flips from Arm to Disarm.
            Assert.Equal(EForceState.Forced, world.Phone.OnUi(() => manager.StateForce));
            world.See("] Disarm");
        }

        /// <summary>
        /// The filter opens only on models with message types, whose entries carry dates; logout from
        /// demo goes back to the start.
        /// </summary>
        [Fact]
        public void HistoryFilterOpensOnlyOnModelsWithMessageTypes()
        {
            using var world = new World(servers: false);
            OpenDemo(world, "iS80");
            // Swiping left opens the history list; "Unknown event" is a text the demo history is
            // expected to contain.
            world.Do("swipe left");
            world.See("Unknown event");
            Assert.All(History(world), h => Assert.NotNull(h.Date));
            world.Do("tap open_system_list");
            world.Do("tap \"" + General.HistoryService + "\"");
            // Picking the service filter must hide the "Unknown event" entries; the screen text is
            // passed as the failure message, so a timeout shows what was on screen.
            Assert.True(world.Phone.WaitUntil(() => !world.Phone.Screen().Contains("Unknown event"), 5000), world.Phone.Screen());
            world.Do("tap \"" + General.HistoryAll + "\"");
            world.See("Unknown event");

            // Logging out of demo lands on the registration page, not the PIN page, so `OpenDemo`
            // can start a second demo with another model.
            world.Do("swipe right", "tap navbar_menu_settings", "tap \"Log out\"");
            world.See("== RegistrationView");
            OpenDemo(world, "MH880");
            world.Do("swipe left");
            world.See("Unknown event");
            // The MH880 demo's entries carry no dates, unlike the iS80 ones checked above.
            Assert.All(History(world), h => Assert.Null(h.Date));
            world.Do("tap open_system_list");
            // Without the arrow mark, the system list tap did not open the filter for this model.
            Assert.DoesNotContain("(arrow_close)", world.Phone.Screen());
        }

        /// <summary>
        /// The old unit's PANIC ring lists the latest event first and has no dates; the new unit's
        /// TPANIC entries keep their order and times.
        /// </summary>
        [Fact]
        public void HistoryFromTheCarServerFollowsPanicAndTPanic()
        {
            using (var world = new World())
            {
                world.AddCarAndLogin(world.Old);
                world.See("== RootView");
                // History arrives from the server some time after login, so the test waits for a
                // first entry before reading the list.
                Assert.True(world.Phone.WaitUntil(() => History(world).Any()), world.Phone.Screen());
                var old = History(world);
                Assert.Equal(new[] { EHistoryDescriptionType.Ignition, EHistoryDescriptionType.Kick, EHistoryDescriptionType.Door },
                    old.Select(h => h.DescriptionType));
                Assert.All(old, h => Assert.Null(h.Date));
            }

            using (var world = new World())
            {
                world.AddCarAndLogin(world.New);
                world.See("== RootView");
                Assert.True(world.Phone.WaitUntil(() => History(world).Any()), world.Phone.Screen());
                var entries = History(world);
                Assert.Equal(new[] { EHistoryDescriptionType.Trunk, EHistoryDescriptionType.Kick, EHistoryDescriptionType.AntiHiJackOn },
                    entries.Select(h => h.DescriptionType));
                // The server's time is UTC, and the entry holds it converted to local time.
                Assert.Equal(new DateTime(2026, 12, 13, 21, 5, 0, DateTimeKind.Utc).ToLocalTime(), entries[0].Date);
            }
        }

        [Fact]
        public void ContactUsChecksTheFieldsAndHandsGoodInputToTheMailComposer()
        {
            using var world = new World(servers: false);
            OpenDemo(world, "iS80");
            world.Do("tap navbar_menu_settings", "tap \"Contact us\"");
            world.See("== ContactUsView");
            var vm = world.Phone.OnUi(() => (ContactUsViewModel)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext);
            // `Composed` is read through the type and may already hold mail from other tests, so
            // only mail added after this count is checked.
            int composed = EmailMessenger.Composed.Count;

            // An empty email field makes the send stop at the fill-all-fields dialog.
            Send(world, vm, "Hello", "", "Beeps");
            Assert.Equal(General.FillAllEntry, Dialog(world).Message);
            world.Answer(General.Ok);

            // An address with no dot after the @ is turned down with the invalid-email dialog.
            Send(world, vm, " ", "me@mail", "Beeps");
            Assert.Equal(General.InvalidEmail, Dialog(world).Message);
            world.Answer(General.Ok);

            Send(world, vm, "Hello", "me@mail.example", "The alarm beeps");
            // Good input opens no dialog and passes exactly one mail, with subject and body
            // unchanged, to the composer.
            Assert.Empty(UserDialogs.Open);
            var mail = EmailMessenger.Composed.Skip(composed).Single();
            Assert.Equal("Hello", mail.Subject);
            Assert.Equal("The alarm beeps", mail.Body);
        }

        /// <summary>
        /// The add form's Help lists the six topics, each opening its page with its text; the IMEI's and
        /// the key's question marks open their info pages, whose More opens getting started and the key page.
        /// </summary>
        [Fact]
        public void HelpTopicsAndInfoPagesShowTheirTexts()
        {
            using var world = new World(servers: false);
            world.Begin();
            world.Do("tap \"Add system\"", "tap Help");
            // Each tuple holds a topic title to tap, the page name expected after the tap, and a
            // text that page must show.
            foreach (var (topic, page, text) in new[]
            {
                (General.HelpGettingStarted, "HelpGettingStartedView", General.HelpGettingStartedInfo1),
                (General.HelpAPN, "HelpAPNView", General.HelpAPNInfo1),
                (General.HelpKey, "HelpKeyView", General.HelpKeyInfo1),
                (General.HelpGPRS, "HelpGPRSView", General.HelpGPRSInfo1),
                (General.HelpConfigurationMessages, "HelpConfigurationMessagesView", General.HelpConfigurationMessagesInfo1),
                (General.HelpRoaming, "HelpRoamingView", General.HelpRoamingInfo1),
            })
            {
                world.See("== HelpView");
                world.Do($"tap \"{topic}\"");
                Assert.Contains(text, world.See($"== {page}"));
                // Going back returns to `HelpView`, which the loop checks at the top of its next
                // round.
                world.Do("tap \"(back)\"");
            }

            world.See("== HelpView");
            // Back from Help lands on the add form, where the IMEI's question mark opens its info
            // page.
            world.Do("tap \"(back)\"", "tap question");
            Assert.Contains(General.ImeiInfo, world.See("== IMEIInfoView"));
            world.Do("tap More");
            world.See("== HelpGettingStartedView");
            world.Do("tap \"(back)\"", "tap close", "tap 10");    // the key's question mark
            Assert.Contains(General.EncryptionKeyInfo1, world.See("== EncryptionKeyInfoView"));
            world.Do("tap More");
            world.See("== HelpKeyView");
        }

        [Fact]
        public void EveryHistoryDescriptionTypeHasItsOwnText()
        {
            // The converter is called directly, with no binding or page around it.
            var converter = new DescriptionTypeToTextConverter();
            var values = Enum.GetValues<EHistoryDescriptionType>();
            var texts = values.Select(v => (string)converter.Convert(v, typeof(string), null, null)).ToArray();

            Assert.All(texts, t => Assert.False(string.IsNullOrWhiteSpace(t)));
            // A distinct count equal to the number of values means no two history types share a
            // text.
            Assert.Equal(values.Length, texts.Distinct().Count());
            Assert.Equal(General.HistoryDescriptionUndefined, texts[Array.IndexOf(values, EHistoryDescriptionType.Undefined)]);
            Assert.Equal(General.HistoryDescriptionAkumOff, texts[Array.IndexOf(values, EHistoryDescriptionType.AkumOff)]);
        }

        /// <summary>
        /// The intro shows only on a first start; after `Begin` stores it as shown, or after a demo
        /// logout, the registration page with its Demo button is already up.
        /// </summary>
        private static void OpenDemo(World world, string model)
        {
            if (world.Phone.Screen().Contains("== IntroView"))
            {
                world.Begin();
            }
            world.See("] Demo");
            world.Do("tap Demo");
            world.Answer(model);
            world.See("== RootView");
        }

        private static HistoryModel[] History(World world)
        {
            // `HistoryMessages` can be null before any history arrives; an empty array then lets
            // callers use `Any` and `All` without a null check.
            return world.Phone.OnUi(() => App.Resolve<ISystemManager>().HistoryMessages?.ToArray() ?? Array.Empty<HistoryModel>());
        }

        private static void Send(World world, ContactUsViewModel vm, string title, string email, string message)
        {
            // The three fields and the command run in one UI-thread call, so the command sees all
            // three values.
            world.Phone.OnUi(() =>
            {
                vm.TitleMassege = title;
                vm.UserEmail = email;
                vm.DescriptionMessage = message;
                vm.SendMessageCommand.Execute(null);
            });
        }

        private static OpenDialog Dialog(World world)
        {
            // Waits up to 5000 ms for a dialog and returns the first one; callers close it with
            // `Answer` before the next send.
            Assert.True(world.Phone.WaitUntil(() => UserDialogs.Open.Count > 0, 5000), world.Phone.Screen());
            return UserDialogs.Open[0];
        }
    }
}
