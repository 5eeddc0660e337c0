/*
 * Runs a meter-reading page: the user picks a building and an apartment, types the current
 * reading, then opens a rear camera preview with a cyan guide rectangle and takes a photo.
 * Building and apartment selection reset and refill the reading fields from `deptoActual`, and the
 * camera button is enabled only when an apartment is chosen and a reading is typed. Opening the
 * camera builds the preview and subscribes its events, and `CerrarCamara` removes each of them
 * again. When a photo arrives, the reading, photo path and time are stored on `deptoActual`, a
 * backup copy is written, the record is saved, and the building's reading count is refreshed.
 */
using Android.App;
using Android.Views;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using XFShapeView;


namespace Welvano
{
  public partial class Lecturas : ContentPage
  {
    /// <summary>
    /// Horizontal offset in layout units that centres the preview; `cuadroCrea` adds it to the
    /// guide box margin so the box lines up with the preview.
    /// </summary>
    public int leftMargin;
    /// <summary>
    /// Whether one corner of a touched pair is already stored (1) or not (0).
    /// </summary>
    public int pointCount;
    /// <summary>
    /// Share of the page width given to the preview, used in both pixel-to-layout conversions.
    /// </summary>
    public float widthPorcentaje = 0.95f;
    /// <summary>
    /// Indices 0-1 are two corners of the guide box for rotation 0 or 180; indices 2-3 are the
    /// corners for other rotations. Values are in camera pixels.
    /// </summary>
    public Point[] puntos = new Point[4];
    /// <summary>
    /// Copy of `puntos` made on each redraw and passed unchanged to `TakePhoto`.
    /// </summary>
    public Point[] puntosConfirmados = new Point[4];
    /// <summary>
    /// Time of the last accepted preview touch, used to ignore touches less than 500 ms apart.
    /// </summary>
    public DateTime ultimoToque = DateTime.Now;

    public Lecturas()
    {
      this.InitializeComponent();

      // Cast of `Forms.Context` to an Android `Activity`, needed to reach the native window and
      // set fullscreen.
      var activity = (Activity)Forms.Context;
      activity.Window.AddFlags(WindowManagerFlags.Fullscreen);

      //Eventos
      txtEdificio.SelectedItemChanged += delegate
      {
        // A new building clears the apartment; with `deptoActual` null,
        // `desplegarDatosDeDepartamento` only blanks the reading fields and hides the image.
        txtDepto.Text = "";
        txtDepto.SelectedItem = null;
        this.deptoActual = null;
        desplegarDatosDeDepartamento();
        txtDepto.Focus();
        actualizaConteo();
      };
      txtDepto.SelectedItemChanged += delegate
      {
        // Text is cleared before the new apartment loads, so a reading typed for one apartment
        // never carries over to the next.
        this.txtMle_Lectura.Text = "";
        deptoActual = null;
        if (txtDepto.SelectedItem != null)
        {
          deptoActual = txtDepto.SelectedItem as ClsDepto;
          desplegarDatosDeDepartamento();
        }
        setBtnAbrirCamara_Enabled();
        txtMle_Lectura.Focus();
      };
      btnAbrirCamara.Clicked += BtnAbrirCamara_Clicked;

      //Controles
      txtDepto.AutoCompleteReferenciado = txtEdificio;
      txtMle_Lectura.TextChanged += TxtMle_Lectura_TextChanged;
      this.setBtnAbrirCamara_Enabled();
      this.deptoActual = null;
    }

    private void actualizaConteo()
    {
      // The count label follows the building selected in the linked building autocomplete; with no
      // building chosen, the label is left as it is.
      if (txtDepto.AutoCompleteReferenciado.SelectedItem != null)
      {
        using (ClsDepto depto = new ClsDepto())
        {
          depto.ID_Edificio = (txtDepto.AutoCompleteReferenciado.SelectedItem as ClsEdificio).ID_Edificio;
          // An empty result shows the plain label; anything else is shown in parentheses.
          String conLectura = depto.ConLectura();
          if (String.IsNullOrWhiteSpace(conLectura))
          {
            lblDepto.Text = "Departamento";
          }
          else { lblDepto.Text = string.Format("Departamento ({0})", conLectura); }
        }
      }
    }

    /// <summary>
    /// Always clears first, so a null `deptoActual` leaves empty fields and a hidden image.
    /// </summary>
    private void desplegarDatosDeDepartamento()
    {
      imgLectura.IsVisible = false;
      txtMle_Lectura_Anterior.Text = "";
      txtMle_Lectura.Text = "";

      if (this.deptoActual == null) { return; }

      // Example: 1234.5 shows as "1,234.500", with separators from the current culture.
      txtMle_Lectura_Anterior.Text = String.Format("{0:#,###,###,##0.000}", this.deptoActual.Mle_Lectura);
      // A current reading of 0 or less leaves the box empty for typing.
      if (this.deptoActual.Mle_Lectura_Actual > 0) { this.txtMle_Lectura.Text = String.Format("{0:#,###,###,##0.000}", this.deptoActual.Mle_Lectura_Actual); }
      if (!String.IsNullOrWhiteSpace(deptoActual.Mle_Imagen_Ruta)) { imgLectura.Source = deptoActual.Mle_Imagen_Ruta; imgLectura.IsVisible = true; }
    }

    private void TxtMle_Lectura_TextChanged(object sender, TextChangedEventArgs e)
    {
      this.setBtnAbrirCamara_Enabled();
    }

    private void setBtnAbrirCamara_Enabled()
    {
      // Both an apartment and a non-blank reading are needed, so a photo is never taken without a
      // reading to store with it.
      this.btnAbrirCamara.IsEnabled = ((this.deptoActual != null) && !(String.IsNullOrWhiteSpace(this.txtMle_Lectura.Text)));
    }

    private void BtnCapturarFoto_Clicked(object sender, EventArgs e)
    {
      Cp.TakePhoto(this.puntosConfirmados);
    }

    private void BtnCerrarCamara_Clicked(object sender, EventArgs e)
    {
      this.CerrarCamara();
    }

    private void CerrarCamara()
    {
      // If any removal throws, the method returns with the camera container still visible and the
      // first button row still hidden.
      try
      {
        btnCapturarFoto.Clicked -= BtnCapturarFoto_Clicked;
        btnCerrarCamara.Clicked -= BtnCerrarCamara_Clicked;
        Cp.OnPictureCatch_AngleRotation_Change -= Cp_OnPictureCatch_AngleRotation_Change;
        Cp.OnCameraPreview_Touch -= Cp_OnCameraPreview_Touch;
        Cp.OnCameraPreview_SurfaceChanged -= Cp_OnCameraPreview_SurfaceChanged;
        Cp.OnFotoTomada -= Cp_OnFotoTomada;
        myStackLayout.Children.Remove(Cp);
      }
      catch { return; }

      buttonStackLayout01.IsVisible = true;
      containerStackLayout.IsVisible = false;
    }

    private void BtnAbrirCamara_Clicked(object sender, EventArgs e)
    {
      containerStackLayout.IsVisible = true;

      try
      {
        int width;
        int height;
        // The preview's maximum size is read once per process by inserting a throwaway 20x20
        // preview, copying its `maxHeight` and `maxWidth` into the static fields, and removing it.
        if (CameraPreview.maxHeight_Static == 0)
        {
          height = 20;
          width = 20;
          CameraPreview tempCamera = new CameraPreview()
          {
            Camera = CameraOptions.Rear,
            HeightRequest = height,
            WidthRequest = width
          };
          myStackLayout.Children.Insert(0, tempCamera);
          CameraPreview.maxHeight_Static = tempCamera.maxHeight;
          CameraPreview.maxWidth_Static = tempCamera.maxWidth;
          myStackLayout.Children.Remove(tempCamera);
        }

        //Medidas-Camara
        width = (int)((mainStackLayout.Width) * widthPorcentaje);
        // Keeps the preview's aspect ratio; multiplication comes before the integer division.
        // Example: page width 400 gives width 380, and a 4:3 max gives height 380*4/3 = 506.
        height = (width * CameraPreview.maxHeight_Static / CameraPreview.maxWidth_Static);
        // With width 400 and preview 380, the margin is (400-380)/2 = 10.
        this.leftMargin = (int)(((mainStackLayout.Width) - width) / 2);

        Cp = new CameraPreview()
        {
          Camera = CameraOptions.Rear,
          HeightRequest = height,
          WidthRequest = width,
          Margin = new Thickness(leftMargin, 0, 0, 0)
        };
        myStackLayout.Children.Insert(0, Cp);

        //Medidas-Boton-Sobre-Camara
        buttonStackLayout02.Margin = Cp.Margin;

        //Medidas-Botones-Camara
        double btnsHeight = mainStackLayout.Height - 60;

        // Places the buttons 60 units above the bottom of the main layout, over the preview.
        btnCerrarCamara.Margin = new Thickness(10, btnsHeight, 10, 10);
        btnCapturarFoto.Margin = new Thickness(10, btnsHeight, 10, 10);

        // Each subscription here is undone in `CerrarCamara`, which must run before the camera is
        // opened again.
        Cp.OnPictureCatch_AngleRotation_Change += Cp_OnPictureCatch_AngleRotation_Change;
        Cp.OnCameraPreview_Touch += Cp_OnCameraPreview_Touch;
        Cp.OnCameraPreview_SurfaceChanged += Cp_OnCameraPreview_SurfaceChanged;
        Cp.OnFotoTomada += Cp_OnFotoTomada;

        btnCapturarFoto.Clicked += BtnCapturarFoto_Clicked;
        btnCerrarCamara.Clicked += BtnCerrarCamara_Clicked;
      }
      catch { containerStackLayout.IsVisible = false; return; }

      buttonStackLayout01.IsVisible = false;
    }

    private void Cp_OnFotoTomada(string fullPath)
    {
      string respaldoNuevoPath = "";

      // Runs before `Mle_Imagen_Ruta` is overwritten, so it acts on the previous photo's path.
      this.deptoActual.Mle_Imagen_Ruta_Delete();
      this.deptoActual.Mle_Lectura_Actual = this.txtMle_Lectura.Text.toFloat();
      this.deptoActual.Mle_Imagen_Ruta = fullPath;
      this.deptoActual.Mle_Fecha_Lectura_Actual = DateTime.Now;

      // The backup goes in a Respaldo subfolder, created on demand, next to the photo's Welvano
      // folder.
      FileInfo file = new FileInfo(fullPath.Replace("/Welvano/", "/Welvano/Respaldo/"));
      if (!Directory.Exists(file.Directory.FullName)) { Directory.CreateDirectory(file.Directory.FullName); }
      // The backup name is the apartment ID plus a timestamp to the second. A second photo of one
      // apartment within the same second replaces that backup.
      respaldoNuevoPath = file.Directory.FullName + @"/" + deptoActual.ID_Depto.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg";

      // Overwrites an existing backup of the same name.
      File.Copy(fullPath, respaldoNuevoPath, true);
      // Closes the camera before saving, so the refreshed display shows the new image.
      CerrarCamara();
      actualizaDeptoActual();
      actualizaConteo();
    }

    private void actualizaDeptoActual()
    {
      using (ClsDbSupport dbSupport = new ClsDbSupport())
      {
        // Saves the record, then redisplays it from memory.
        dbSupport.Depto_Update(this.deptoActual);
      }
      this.desplegarDatosDeDepartamento();
    }

    private void Cp_OnPictureCatch_AngleRotation_Change(int a)
    {
      this.cuadroCrea();
    }

    private void Cp_OnCameraPreview_SurfaceChanged()
    {
      // Converts the preview's layout width into camera pixels using the factor WidthPixels/(page
      // width + 20); `scalePunto(double)` applies the inverse.
      int w = (int)(mainStackLayout.Width * widthPorcentaje * Cp.WidthPixels / (mainStackLayout.Width + 20));
      int h = (int)(Cp.HeightRequest * Cp.WidthPixels / (mainStackLayout.Width + 20));

      int selectedWidth;

      // Default box for rotation 0/180: full width, height 0.6 of width, vertically centred.
      // Example: w=600, h=800 gives 360 and corners (0,220) and (600,580).
      selectedWidth = w * 180 / 300;
      puntos[0] = new Point(0, (h - selectedWidth) / 2);
      puntos[1] = new Point(w, (h - selectedWidth) / 2 + selectedWidth);

      // Default for other rotations is taller than it is wide (height w*300/180), so it can extend
      // above and below the preview.
      selectedWidth = w * 300 / 180;
      puntos[2] = new Point(0, (h - selectedWidth) / 2);
      puntos[3] = new Point(w, (h - selectedWidth) / 2 + selectedWidth);

      this.cuadroCrea();
    }

    private void Cp_OnCameraPreview_Touch(int x, int y)
    {
      // Touches within 500 ms of the last accepted one are dropped and do not reset the timer.
      if ((DateTime.Now - ultimoToque).TotalMilliseconds < 500) { return; }
      this.guardaPunto(x, y);
      ultimoToque = DateTime.Now;
    }

    private void guardaPunto(int x, int y)
    {
      // The rotation picks which corner pair is edited: 0/180 uses indices 0-1, any other angle
      // uses 2-3.
      int par = (Cp.angleRotation == 0 || Cp.angleRotation == 180 ? 0 : 2);

      puntos[pointCount + par] = new Point(x, y);

      // The first touch of a pair only stores a corner; the second stores the opposite corner and
      // redraws.
      if (this.pointCount == 0)
      {
        this.pointCount++;
        return;
      }
      this.pointCount = 0;
      this.cuadroCrea();
    }

    private void cuadroCrea()
    {
      try
      {
        // Resetting here means a redraw caused by rotation discards a half-finished pair of
        // touches.
        this.pointCount = 0;

        int par = (Cp.angleRotation == 0 || Cp.angleRotation == 180 ? 0 : 2);

        // The previous box is removed so only one guide box exists at a time.
        try { if (myStackLayout.Children.Contains(this.box)) { myStackLayout.Children.Remove(this.box); } } catch { }

        puntosConfirmados = new Point[4];
        // The photo gets pixel coordinates for all four corners, not the scaled layout values.
        for (int j = 0; j < this.puntos.Length; j++) { this.puntosConfirmados[j] = new Point(this.puntos[j].X, this.puntos[j].Y); }


        Point[] p = this.scalePunto(puntos);

        // Taking min and max makes the box independent of touch order.
        int x1 = (int)Math.Min(p[0 + par].X, p[1 + par].X);
        int y1 = (int)Math.Min(p[0 + par].Y, p[1 + par].Y);
        int x2 = (int)Math.Max(p[0 + par].X, p[1 + par].X);
        int y2 = (int)Math.Max(p[0 + par].Y, p[1 + par].Y);

        this.box = new ShapeView()
        {
          ShapeType = ShapeType.Box,
          HeightRequest = (y2 - y1),
          WidthRequest = (x2 - x1),
          Color = Color.Transparent,
          HorizontalOptions = LayoutOptions.Center,
          CornerRadius = 0,
          BorderColor = Color.Cyan,
          BorderWidth = 2,
          Margin = new Thickness(x1 + leftMargin, y1, 0, 0)
        };

        // Index 1 places the box right after the preview, which sits at index 0.
        myStackLayout.Children.Insert(1, this.box);
      }
      catch { }
    }

    private Point[] scalePunto(Point[] puntos)
    {
      Point[] temp = new Point[puntos.Length];
      for (int i = 0; i < puntos.Length; i++)
      {
        temp[i] = this.scalePunto(puntos[i]);
      }
      return temp;
    }

    private Point scalePunto(Point point)
    {
      return new Point(this.scalePunto(point.X), this.scalePunto(point.Y));
    }

    private double scalePunto(double x)
    {
      // Divides by the same factor used in `Cp_OnCameraPreview_SurfaceChanged`, turning camera
      // pixels back into layout units.
      double diff = (x * (mainStackLayout.Width + 20) / Cp.WidthPixels);
      double preWidth = mainStackLayout.Width * widthPorcentaje * Cp.WidthPixels / (mainStackLayout.Width + 20);
      // Called on every scaled coordinate, eight times per redraw, always with the same width.
      Cp.SetRealPixelsPreview(preWidth);
      return diff;
    }

    public CameraPreview Cp { get; set; }

    public ShapeView box { get; set; }

    public Int32 testPoint { get; set; }

    public ClsDepto deptoActual { get; set; }
  }
}
