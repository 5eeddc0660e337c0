/*
 * Button preset with a blue background, corner radius 8, white medium-size text and a
 * platform-specific font; on platforms other than iOS and Android the default font stays.
 */
using Xamarin.Forms;

namespace Welvano
{
    public class ricButton : Xamarin.Forms.Button
    {
        public ricButton()
        {
            this.BackgroundColor = Color.FromHex("#007acc");
            this.BorderRadius = 8;
            this.TextColor = Color.White;
            this.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.FontFamily = "MarkerFelt-Thin";
                    break;
                case Device.Android:
                    this.FontFamily = "Droid Sans Mono";
                    break;
                default:
                    break;
            }
        }
    }
}
