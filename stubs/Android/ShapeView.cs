// Stand-in for the XFShapeView package (not served here): the shape view that Lecturas draws its
// frame with. Drawing is its renderer's work and is not rebuilt. See README.md.
using Xamarin.Forms;

namespace XFShapeView
{
    public enum ShapeType
    {
        Box
    }

    public class ShapeView : View
    {
        public ShapeType ShapeType { get; set; }
        public Color Color { get; set; }
        public Color BorderColor { get; set; }
        public float BorderWidth { get; set; }
        public float CornerRadius { get; set; }
    }
}
