/*
 * Drives the reading page's camera through a Telefono: AbreCamara signs in, fills the form and
 * opens the camera, Toca taps a point on the preview, and Conexiones counts open database handles
 * so a save can be checked for leaked connections. One test captures twice and then restarts the
 * app to find the reading stored; the other closes the camera and checks that nothing reached the
 * disk.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Welvano.Tests
{
    public class CamaraTests
    {
        // Signs in, picks Depto 201 of Torre O'Higgins, types the reading and opens the camera.
        private static Lecturas AbreCamara(Telefono telefono, string lectura)
        {
            telefono.Entra();
            // Each string is one host line: name=text types into a box, name#i picks suggestion i
            // of its list, and a bare name presses that button.
            telefono.Ejecuta("txtEdificio=Torre", "txtEdificio#0", "txtDepto=201", "txtDepto#0", "txtMle_Lectura=" + lectura, "btnAbrirCamara");
            var lecturas = (Lecturas)telefono.Pagina;
            // With the camera open the button row hides, the camera container shows and the page's
            // Cp view joins myStackLayout; closing the camera is checked for the reverse.
            Assert.False(telefono.Vista<StackLayout>("buttonStackLayout01").IsVisible);
            Assert.True(telefono.Vista<StackLayout>("containerStackLayout").IsVisible);
            Assert.Contains(lecturas.Cp, telefono.Vista<RelativeLayout>("myStackLayout").Children);
            return lecturas;
        }

        private static void Toca(Telefono telefono, Lecturas lecturas, string punto)
        {
            // Setting the last touch time to DateTime.MinValue before each tap makes the time
            // since the previous tap as long as it can be, whatever the clock reads.
            lecturas.ultimoToque = DateTime.MinValue;
            telefono.Ejecuta("toque " + punto);
        }

        // Handles of this process open on the app's database.
        private static int Conexiones(Telefono telefono)
        {
            string db = Path.Combine(telefono.Home, "Documents", "Welvano.db3");
            // Each entry of /proc/self/fd is a link to what that descriptor has open, so this
            // works only on Linux and counts descriptors on exactly the database path.
            return new DirectoryInfo("/proc/self/fd").GetFiles().Count(fd => fd.LinkTarget == db);
        }

        [Fact]
        public void Capture_KeepsThePhotoAndItsBackupAndSavesTheReading()
        {
            using (var telefono = new Telefono())
            {
                Lecturas lecturas = AbreCamara(telefono, "1234.5");
                // The two confirmed points start out different; the two taps then fill them in
                // order.
                Assert.NotEqual(lecturas.puntosConfirmados[0], lecturas.puntosConfirmados[1]);

                Toca(telefono, lecturas, "100,120");
                Toca(telefono, lecturas, "900,480");
                Assert.Equal(new Point(100, 120), lecturas.puntosConfirmados[0]);
                Assert.Equal(new Point(900, 480), lecturas.puntosConfirmados[1]);

                int abiertas = Conexiones(telefono);
                telefono.Ejecuta("btnCapturarFoto");
                // Saving the reading leaves no connection to the database open.
                Assert.Equal(abiertas, Conexiones(telefono));
                string foto = lecturas.deptoActual.Mle_Imagen_Ruta;
                Assert.True(File.Exists(foto));
                Assert.Single(Directory.GetFiles(Path.Combine(telefono.Home, "Welvano", "Respaldo"), "201_*.jpg"));
                // The saved reading is shown back with grouping and three decimals, so 1234.5
                // becomes 1,234.500 where a comma groups and a point marks decimals.
                Assert.Equal(string.Format("{0:#,###,###,##0.000}", 1234.5f), telefono.Texto("txtMle_Lectura"));
                Assert.Equal(foto, ((FileImageSource)telefono.Vista<Image>("imgLectura").Source).File);
                Assert.Equal("Departamento (1/2)", telefono.Texto("lblDepto"));

                // A second photo, with the saved reading as the screen shows it, replaces the first.
                telefono.Ejecuta("btnAbrirCamara", "btnCapturarFoto");
                Assert.False(File.Exists(foto));
                Assert.True(File.Exists(lecturas.deptoActual.Mle_Imagen_Ruta));

                telefono.Inicia();
                telefono.Ejecuta("txtEdificio=Torre", "txtEdificio#0", "txtDepto=20");
                // After the restart the reading comes back from the database; once 201 holds a
                // reading it is listed after 202, so suggestion 1 is Depto 201.
                Assert.Equal(new[] { "Depto 202", "Depto 201" }, telefono.Pantalla.Items("txtDepto"));
                telefono.Ejecuta("txtDepto#1");
                Assert.Equal(1234.5f, ((Lecturas)telefono.Pagina).deptoActual.Mle_Lectura_Actual);
                Assert.Equal(string.Format("{0:#,###,###,##0.000}", 1234.5f), telefono.Texto("txtMle_Lectura"));
            }
        }

        [Fact]
        public void ClosingTheCamera_ShowsTheFormAndSavesNothing()
        {
            using (var telefono = new Telefono())
            {
                Lecturas lecturas = AbreCamara(telefono, "530");

                telefono.Ejecuta("btnCerrarCamara");

                Assert.True(telefono.Vista<StackLayout>("buttonStackLayout01").IsVisible);
                Assert.False(telefono.Vista<StackLayout>("containerStackLayout").IsVisible);
                Assert.DoesNotContain(lecturas.Cp, telefono.Vista<RelativeLayout>("myStackLayout").Children);
                Assert.Equal(0f, lecturas.deptoActual.Mle_Lectura_Actual);
                Assert.False(Directory.Exists(Path.Combine(telefono.Home, "Welvano")));
                Assert.Equal("Departamento (0/2)", telefono.Texto("lblDepto"));
            }
        }
    }
}
