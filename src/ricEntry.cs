/*
 * Entry preset with a medium platform-specific font and a colour theme chosen by the Tipo string,
 * which starts as "White".
 */
using Xamarin.Forms;

namespace Welvano
{
    public class ricEntry : Entry
    {
        private string tipo;
        public ricEntry() : base()
        {
            this.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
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
            this.Tipo = "White";
        }

        /// <summary>
        /// Setting Tipo applies its colours at once. "Dark" gives a silver placeholder, a
        /// translucent black background and white text; "White" gives black text and placeholder on
        /// a light translucent background. Any other value is stored but changes no colours, so the
        /// previous theme stays.
        /// </summary>
        public string Tipo
        {
            get
            {
                return this.tipo;
            }
            set
            {
                this.tipo = value;
                switch (this.tipo)
                {
                    case "Dark":
                        this.PlaceholderColor = Color.Silver;
                        this.BackgroundColor = Color.FromHex("#44000000");
                        this.TextColor = Color.White;
                        break;
                    case "White":
                        this.PlaceholderColor = Color.FromHex("#000000");
                        this.BackgroundColor = Color.FromHex("#cce6f3ff");
                        this.TextColor = Color.FromHex("#000000");
                        break;
                }
            }
        }
    }
}
