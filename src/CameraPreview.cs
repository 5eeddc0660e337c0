using System;
using Xamarin.Forms;

namespace Welvano
{
    public enum CameraOptions
    {
        Rear,
        Front
    }

    // The camera's preview. Its platform renderer measures the camera, reports the preview's
    // surface, touches and the photo taken through the members below.
    public class CameraPreview : View
    {
        public static readonly BindableProperty CameraProperty = BindableProperty.Create(
            nameof(Camera), typeof(CameraOptions), typeof(CameraPreview), CameraOptions.Rear);

        // The camera's maximum size, measured on the first opening.
        public static int maxWidth_Static;
        public static int maxHeight_Static;

        public event Action<int> OnPictureCatch_AngleRotation_Change;
        public event Action<int, int> OnCameraPreview_Touch;
        public event Action OnCameraPreview_SurfaceChanged;
        public event Action<string> OnFotoTomada;

        // Raised by TakePhoto with the frame to capture, for the platform.
        public event Action<Point[]> OnTakePhoto;

        public CameraOptions Camera
        {
            get { return (CameraOptions)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        public int maxWidth { get; set; }
        public int maxHeight { get; set; }

        // The screen's width in pixels.
        public int WidthPixels { get; set; }

        public int angleRotation { get; set; }

        // The preview's width in pixels, for the platform.
        public double RealPixelsPreview { get; private set; }

        public void SetRealPixelsPreview(double width)
        {
            RealPixelsPreview = width;
        }

        public void TakePhoto(Point[] puntos)
        {
            OnTakePhoto?.Invoke(puntos);
        }

        public void SurfaceChanged()
        {
            OnCameraPreview_SurfaceChanged?.Invoke();
        }

        public void Touch(int x, int y)
        {
            OnCameraPreview_Touch?.Invoke(x, y);
        }

        public void FotoTomada(string fullPath)
        {
            OnFotoTomada?.Invoke(fullPath);
        }
    }
}
