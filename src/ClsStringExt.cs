using System.Globalization;

namespace Welvano
{
    public static class ClsStringExt
    {
        // Reads a number as the screen writes it ("#,###,###,##0.000" in the current culture); 0
        // when the text is no number.
        public static float toFloat(this string texto)
        {
            float.TryParse(texto, NumberStyles.Number, CultureInfo.CurrentCulture, out float valor);
            return valor;
        }

        public static int toInt(this string texto)
        {
            int.TryParse(texto, out int valor);
            return valor;
        }
    }
}
