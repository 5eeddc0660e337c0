/*
 * Label preset for form captions: white medium-size text on a translucent blue background, a
 * platform-specific font and a top margin of 10 units.
 */
using Xamarin.Forms;

namespace Welvano
{
    public class ricFormLabel : Label
    {
        public ricFormLabel() : base()
        {
            this.TextColor = Color.FromHex("#FFF");
            this.BackgroundColor = Color.FromHex("#cc0086b3");
            this.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // Only iOS and Android get a named font family; elsewhere the default font is kept.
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
            this.Margin = new Thickness(0, 10, 0, 0);
        }

    }
}
