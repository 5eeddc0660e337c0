// Stand-in for the Android renderer of CameraPreview, with no camera behind it: it measures a
// 1920 x 1080 camera, reports the preview's surface and writes a blank placeholder photo on
// TakePhoto. The phone is held upright, so angleRotation stays 0. See README.md.
using System;
using System.IO;
using Xamarin.Forms;

namespace Welvano.Host
{
    public static class Camara
    {
        public static void Conecta(CameraPreview cp)
        {
            cp.maxWidth = 1920;
            cp.maxHeight = 1080;
            cp.OnTakePhoto += puntos => Device.BeginInvokeOnMainThread(() => cp.FotoTomada(Foto()));
            Device.BeginInvokeOnMainThread(() =>
            {
                cp.WidthPixels = (int)Device.Info.PixelScreenSize.Width;
                cp.SurfaceChanged();
            });
        }

        private static string Foto()
        {
            string carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Welvano");
            Directory.CreateDirectory(carpeta);
            string ruta = Path.Combine(carpeta, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "blanco.jpg"), ruta);
            return ruta;
        }
    }
}
