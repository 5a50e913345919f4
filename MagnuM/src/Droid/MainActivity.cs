/*
 * Android entry point for the MagnuM app. OnCreate swaps away from the splash theme and configures
 * the rating prompt. It then initializes Xamarin.Forms, the TK map renderer and the dialog and
 * carousel plugins, and records the screen size in device-independent units. Finally it loads App
 * with a platform initializer that registers the Android background-disconnect service. OnDestroy
 * disconnects the system manager resolved from App.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Prism.Unity;
using AuditApp.Android;
using MagnuM.Resources.Strings;
using Unity;
using MagnuM.Services.Backgrounding;
using MagnuM.Services.SystemManager;
using MagnuM.Droid.Services.Backgrounding;
using CarouselView.FormsPlugin.Android;
using Acr.UserDialogs;
using Plugin.CurrentActivity;
using MagnuM.ProjConstants;

namespace MagnuM.Droid
{
    /// <summary>
    /// The screen stays in portrait, and declaring orientation and screen-size changes makes
    /// Android deliver them to this activity instead of recreating it.
    /// </summary>
    [Activity(Label = "MagnuM",
        Icon = "@mipmap/icon",
        RoundIcon = "@mipmap/icon_round",
        Theme = "@style/MyTheme.Splash",
        MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private sealed class PlatformInitializer : IPlatformInitializer
        {
            public void RegisterTypes(IUnityContainer container)
            {
                // The concrete service is resolved through the container so its own dependencies
                // get injected, and that one object is then registered as the instance handed out
                // for the interface.
                container.RegisterInstance<IBackgroundDisconnectService>(container.Resolve<AndroidBackgroundDisconnectService>());
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // These layouts are assigned before base.OnCreate so the AppCompat base picks them up
            // when it builds the tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // This replaces the splash theme named in the attribute with the regular theme, and it
            // runs before base.OnCreate so the views created there use it.
            SetTheme(Resource.Style.MyTheme);

            base.OnCreate(bundle);

            RateAppInit();

            Xamarin.Forms.Forms.Init(this, bundle);

            TK.CustomMap.Droid.TKGoogleMaps.Init(this, bundle);
            InitializeServices();

            // Pixels divided by density give device-independent units, and the cast truncates, so
            // 1080 px at density 2.625 gives 411. Both values are set before LoadApplication so
            // they already hold values when App is built.
            AppConstants.SCREEN_WIDTH = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            AppConstants.SCREEN_HEIGHT = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);

            LoadApplication(new App(new PlatformInitializer()));
        }

        private void InitializeServices()
        {
            CarouselViewRenderer.Init();

            // A function is passed instead of this activity, so dialogs use whichever activity is
            // current when they are shown.
            UserDialogs.Init(() => CrossCurrentActivity.Current.Activity);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            App.Resolve<ISystemManager>().Disconnect();
        }

        private void RateAppInit()
        {
            AndroidInterceptAudit.Instance.UserIdentifierHint = General.UserName;
            AndroidInterceptAudit.Instance.UserCommentsHint = General.PlaceYourComment;
            AndroidInterceptAudit.Instance.UsesUntilPrompt = 1;
            // The prompt appears after one use and one day, since the four arguments are days,
            // hours, minutes and seconds. Choosing "remind later" waits one hour, because the
            // three-argument form is hours, minutes and seconds.
            AndroidInterceptAudit.Instance.TimeUntilPrompt = new TimeSpan(1, 0, 0, 0);
            AndroidInterceptAudit.Instance.RemindLaterTimeToWait = new TimeSpan(1, 0, 0);
            AndroidInterceptAudit.Instance.PromptTitle = General.RateMyApp;
            AndroidInterceptAudit.Instance.PositiveButtonText = General.RateItNow;
            AndroidInterceptAudit.Instance.NegativeButtonText = General.NotLike;
            AndroidInterceptAudit.Instance.DontRemindButtonText = General.NoThanks;
            AndroidInterceptAudit.Instance.RemindLaterButtonText = General.RemindMeLater;
            AndroidInterceptAudit.Instance.SuggestionHeaderText = General.NotLikeReason;
            AndroidInterceptAudit.Instance.UserCommentValidationText = General.PleaseValidAllFields;
            AndroidInterceptAudit.Instance.UserResponded += (sender, e) => { };
            AndroidPlaystoreAudit.Instance.Run(this);
        }
    }
}
