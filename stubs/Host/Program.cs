// The start: does the Android activity's part (Forms.Init, then the app) and plays the screen and
// the camera, one typed line at a time, until standard input ends. See README.md.
using System;
using Android.App;
using Xamarin.Forms;

namespace Welvano.Host
{
    public static class Program
    {
        public static void Main()
        {
            Forms.Init(new Activity());
            var pantalla = new Pantalla(new App());
            string linea = "";
            do
            {
                if (linea.Trim().Length > 0) { pantalla.Ejecuta(linea.Trim()); }
                pantalla.Espera();
                Console.WriteLine(pantalla.Muestra());
            } while ((linea = Console.ReadLine()) != null);
        }
    }
}
