using System;

using Android.App;
using Android.Runtime;
using Plugin.CurrentActivity;

namespace MagnuM.Droid
{
    /// <summary>
    /// Starts activity tracking before MainActivity is created, so the Func given to
    /// UserDialogs.Init returns the current activity.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            CrossCurrentActivity.Current.Init(this);
        }
    }
}
