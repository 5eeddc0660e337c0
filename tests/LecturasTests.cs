/*
 * Checks the reading page's building and apartment pickers and the input controls behind them. The
 * first test walks the form: a building picked from its suggestions sets the apartment count, an
 * apartment loads its previous reading, typing a reading enables the camera, and picking another
 * building clears the apartment. The other tests build ricAutoComplete, ricEntry and
 * SelectableEntry directly and check each on its own.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Welvano.Tests
{
    public class LecturasTests
    {
        [Fact]
        public void Readings_PickABuildingThenOneOfItsApartments()
        {
            using (var telefono = new Telefono())
            {
                telefono.Entra();
                var lecturas = (Lecturas)telefono.Pagina;
                Func<bool> camaraHabilitada = () => telefono.Vista<Button>("btnAbrirCamara").IsEnabled;

                // One letter of a building name gives no suggestions while three give Torre
                // O'Higgins; after picking it the label counts 0 of its 2 apartments read.
                telefono.Ejecuta("txtEdificio=O");
                Assert.Empty(telefono.Pantalla.Items("txtEdificio"));
                telefono.Ejecuta("txtEdificio=O'H");
                Assert.Equal(new[] { "Torre O'Higgins" }, telefono.Pantalla.Items("txtEdificio"));
                telefono.Ejecuta("txtEdificio#0");
                Assert.Equal("Departamento (0/2)", telefono.Texto("lblDepto"));

                telefono.Ejecuta("txtDepto=Depto");
                Assert.Equal(new[] { "Depto 201", "Depto 202" }, telefono.Pantalla.Items("txtDepto"));
                telefono.Ejecuta("txtDepto#0");
                Assert.Equal(201, lecturas.deptoActual.ID_Depto);
                // Apartment 201 shows 512.75 as its previous reading and an empty current reading,
                // which keeps the camera button disabled.
                Assert.Equal(string.Format("{0:#,###,###,##0.000}", 512.75f), telefono.Texto("txtMle_Lectura_Anterior"));
                Assert.Equal("", telefono.Texto("txtMle_Lectura"));
                Assert.False(camaraHabilitada());

                telefono.Ejecuta("txtMle_Lectura=530");
                Assert.True(camaraHabilitada());

                // Torre O'Higgins has two apartments and Aromos three; switching building empties
                // the apartment box, drops the chosen apartment and disables the camera again.
                telefono.Ejecuta("txtEdificio=Aromos", "txtEdificio#0");
                Assert.Equal("Departamento (0/3)", telefono.Texto("lblDepto"));
                Assert.Equal("", telefono.Texto("txtDepto"));
                Assert.Null(lecturas.deptoActual);
                Assert.False(camaraHabilitada());
            }
        }

        [Fact]
        public void RicAutoComplete_ClearsItselfWhenTheOneItRefersToChanges()
        {
            using (var telefono = new Telefono())
            {
                // Inicia runs Forms.Init and starts the app before the controls are built; no
                // sign-in is done here.
                telefono.Inicia();
                var edificio = new ricAutoComplete { Type = "Edificio" };
                var depto = new ricAutoComplete { Type = "Depto", AutoCompleteReferenciado = edificio };
                depto.Text = "Depto 101";
                depto.SelectedItem = new ClsDepto { ID_Depto = 101 };

                // Choosing a building on the referenced picker clears the apartment picker's
                // selection and text, even though both were set by hand.
                edificio.SelectedItem = new ClsEdificio { ID_Edificio = 2 };

                Assert.Null(depto.SelectedItem);
                Assert.Equal("", depto.Text);
            }
        }

        [Fact]
        public void RicAutoComplete_OfUsers_LoadsFromTheFirstLetter()
        {
            using (var telefono = new Telefono())
            {
                telefono.Entra();
                var usuario = new ricAutoComplete { Type = "Usuario" };
                // For users a single letter already lists matches, unlike the building picker
                // above; each suggestion's text joins name and alias.
                usuario.Text = "l";
                Assert.Equal(new[] { "Luis Soto (luis)" }, usuario.Suggestions.Cast<ClsUsuario>().Select(u => u.Texto));
            }
        }

        [Fact]
        public void RicEntry_Tipo_SetsItsColours()
        {
            using (var telefono = new Telefono())
            {
                telefono.Inicia();
                var entrada = new ricEntry();
                Assert.Equal(Color.FromHex("#cce6f3ff"), entrada.BackgroundColor);
                entrada.Tipo = "Dark";
                Assert.Equal(Color.White, entrada.TextColor);
                Assert.Equal(Color.FromHex("#44000000"), entrada.BackgroundColor);
            }
        }

        [Fact]
        public void SelectableEntry_HandsOnItsNativeViewOnce()
        {
            var entrada = new SelectableEntry();
            int avisos = 0;
            entrada.NativeViewInitialized += (s, v) => avisos++;
            // Reading NativeView before InitializeNativeView throws; afterwards the first view
            // given is kept, a later one is ignored and the event fires once.
            Assert.Throws<Exception>(() => entrada.NativeView);

            var primera = new Android.Views.View();
            entrada.InitializeNativeView(primera);
            entrada.InitializeNativeView(new Android.Views.View());

            Assert.Same(primera, entrada.NativeView);
            Assert.Equal(1, avisos);
        }
    }
}
