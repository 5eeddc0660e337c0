// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the platform services that Xamarin.Forms
// needs (main-thread queue, named sizes, timers, native sizes, alerts) and the part of the platform
// that loads the application and lays out its page at a phone's size. See README.md.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Activity Context { get; private set; }

        /// <summary>
        /// This stub takes only the activity, unlike the real Forms.Init, which also takes a
        /// Bundle.
        /// </summary>
        public static void Init(Activity activity)
        {
            Context = activity;
            // Actions left by an earlier start; the app's own start may queue some before it is loaded.
            while (PhonePlatform.MainThread.TryTake(out _)) { }
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName);
            // Each alert is recorded as text and answered false at once, as if cancel were
            // pressed. The real platform shows a dialog and waits for a tap.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, alert) =>
            {
                PhonePlatform.Alerts.Add(alert.Title + ": " + alert.Message);
                alert.SetResult(false);
            });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class PhonePlatform
    {
        public const double Width = 360, Height = 640;

        public static readonly List<string> Alerts = new List<string>();
        internal static readonly BlockingCollection<Action> MainThread = new BlockingCollection<Action>();
        internal static int MainThreadId = Thread.CurrentThread.ManagedThreadId;

        private static Application Application;

        public static void LoadApplication(Application application)
        {
            Application = application;
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            Alerts.Clear();
            application.DescendantAdded += (s, e) => Enable(e.Element);
            Enable(application.MainPage);
            foreach (Element element in application.MainPage.Descendants()) { Enable(element); }
            Layout();
        }

        // Runs one action of the main-thread queue, waiting for it up to the given time.
        public static bool RunOne(int milliseconds)
        {
            if (!MainThread.TryTake(out Action action, milliseconds)) { return false; }
            action();
            return true;
        }

        public static void Layout()
        {
            var bounds = new Rectangle(0, 0, Width, Height);
            foreach (Element element in Application.MainPage.Descendants())
            {
                if (element is IMasterDetailPageController masterDetail)
                {
                    masterDetail.MasterBounds = bounds;
                    masterDetail.DetailBounds = bounds;
                }
            }
            Application.MainPage.Layout(bounds);
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement visual) { visual.IsPlatformEnabled = true; }
        }
    }

    internal class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != PhonePlatform.MainThreadId;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Actions wait in the queue until RunOne takes them, unlike Android, which runs them on
        /// its looper by itself.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            PhonePlatform.MainThread.Add(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback()) { timer.Dispose(); }
            }), null, interval, interval);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        // A plain native size: the whole width offered and one line of text.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Nothing native is measured here, unlike the real platform, which measures the native
            // control.
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? PhonePlatform.Width : widthConstraint,
                Math.Min(40, heightConstraint)));
        }

        /// <summary>
        /// These services throw NotSupportedException in this stub, where the real platform
        /// provides them.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    // A phone screen of 360 x 640 at three pixels a unit.
    internal class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(PhonePlatform.Width * ScalingFactor, PhonePlatform.Height * ScalingFactor);
        public override Size ScaledScreenSize => new Size(PhonePlatform.Width, PhonePlatform.Height);
        public override double ScalingFactor => 3;
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
