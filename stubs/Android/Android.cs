// Stand-in for the few Mono.Android members that the shared code calls (there is no Android SDK
// here): see README.md.
namespace Android.App
{
    public class Activity
    {
        public Views.Window Window { get; } = new Views.Window();
    }
}

namespace Android.Views
{
    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }
    }

    [System.Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    public class View
    {
    }
}
