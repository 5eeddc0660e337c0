/*
 * Runs the app in-process one command line at a time against a local server started once for all
 * tests, and gives tests lookups for named views, the current page and the last alert. Tests run
 * one at a time because each Telefono sets process-wide state: HOME, ClsDbSupport.UrlServidor and,
 * in one test, Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Microsoft.AspNetCore.Builder;
using Welvano.Host;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welvano.Tests
{
    // Starts the app as stubs/Host does, in a HOME of its own, with the stand-in server running.
    public class Telefono : IDisposable
    {
        /// <summary>
        /// Started once per process; port 0 lets the system choose a free port, and Urls then holds
        /// the real address the constructor reads.
        /// </summary>
        private static readonly WebApplication servidor = IniciaServidor();
        public readonly string Home = Path.Combine(Path.GetTempPath(), "welvano-" + Guid.NewGuid().ToString("N"));
        public Pantalla Pantalla;

        public Telefono()
        {
            Directory.CreateDirectory(Home);
            // HOME decides where the app's database and photo folders go, so each Telefono gets
            // fresh ones that Dispose deletes with everything in them.
            Environment.SetEnvironmentVariable("HOME", Home);
            ClsDbSupport.UrlServidor = servidor.Urls.First() + "/";
        }

        private static WebApplication IniciaServidor()
        {
            WebApplication app = Servidor.Program.Crea(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().Wait();
            return app;
        }

        public Pantalla Inicia()
        {
            Forms.Init(new Activity());
            Pantalla = new Pantalla(new App());
            Pantalla.Espera();
            return Pantalla;
        }

        // Types or taps each line, as the host does, and waits for the screen to settle.
        public void Ejecuta(params string[] lineas)
        {
            foreach (string linea in lineas)
            {
                Pantalla.Ejecuta(linea);
                Pantalla.Espera();
            }
        }

        public string Texto(string nombre)
        {
            // Only autocomplete boxes, entries and labels give text here; any other view gives
            // null.
            switch (Pantalla.Busca(nombre))
            {
                case AutoCompleteView autocomplete: return autocomplete.Text;
                case Entry entrada: return entrada.Text;
                case Label etiqueta: return etiqueta.Text;
                default: return null;
            }
        }

        public T Vista<T>(string nombre) where T : Element
        {
            return (T)Pantalla.Busca(nombre);
        }

        public string UltimaAlerta => PhonePlatform.Alerts.LastOrDefault();

        /// <summary>
        /// Pagina is the last of the screen's pages, which after sign-in is the Lecturas page
        /// inside the menu page.
        /// </summary>
        public Page Pagina => Pantalla.Paginas().Last();

        // Syncs from the stand-in server and signs in as ana.
        public void Entra()
        {
            Inicia();
            Ejecuta("btnSincronizarBD", "txtUsr=ana", "txtPwd=agua123", "btnEntrar");
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }
    }
}
