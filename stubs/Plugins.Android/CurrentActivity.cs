// Stand-in for Plugin.CurrentActivity: keeps the activity that the application's lifecycle callbacks last reported.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>
        /// The activity last created, started or resumed; null before the first.
        /// </summary>
        public Activity Activity { get; private set; }

        /// <summary>
        /// Called from the application's OnCreate, before any activity is created.
        /// </summary>
        public void Init(Application application)
        {
            application.RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;

        public void OnActivityStarted(Activity activity) => Activity = activity;

        public void OnActivityResumed(Activity activity) => Activity = activity;

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }
    }
}
