/*
 * Shows a new MainPage inside a NavigationPage as the first screen.
 */
using Xamarin.Forms;

namespace Welvano
{
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new MainPage());
        }
    }
}
