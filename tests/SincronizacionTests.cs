/*
 * Syncs against the local test server and checks the stored lists, the progress written to the
 * console and the alerts, including when the server cannot be reached or answers 404.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Welvano.Tests
{
    public class SincronizacionTests
    {
        [Fact]
        public void Sync_StoresTheServersListsAndShowsItsProgress()
        {
            using (var telefono = new Telefono())
            {
                telefono.Inicia();
                var salida = new StringWriter();
                TextWriter consola = Console.Out;
                // Console output is captured to read the progress lines and restored in finally so
                // later tests write to the real console again.
                Console.SetOut(salida);
                try { telefono.Ejecuta("btnSincronizarBD"); }
                finally { Console.SetOut(consola); }

                Assert.Contains("Obteniendo usuarios.", salida.ToString());
                Assert.Contains("Edificios procesados 2 de 2 ( 100.00 % ).", salida.ToString());
                Assert.Contains("Departamentos procesados 5 de 5 ( 100.00 % ).", salida.ToString());
                Assert.Equal("Éxito: Base de datos actualizada.", telefono.UltimaAlerta);
                Assert.Equal(2, new ClsUsuario().Count());
                Assert.Equal(2, new ClsEdificio().Count());
                Assert.Equal(5, new ClsDepto().Count());
            }
        }

        [Theory]
        [InlineData("http://127.0.0.1:1/")]
        [InlineData(null)]
        public void Sync_FromAnUnreachableOrFailingServer_AlertsAndEnablesTheButtonsAgain(string url)
        {
            using (var telefono = new Telefono())
            {
                // null: the stand-in server, under a path where it has no lists (404).
                ClsDbSupport.UrlServidor = url ?? ClsDbSupport.UrlServidor + "nada/";
                telefono.Inicia();
                telefono.Ejecuta("btnSincronizarBD");

                Assert.StartsWith("Alerta: No se pudo actualizar la base de datos: ", telefono.UltimaAlerta);
                // A failed sync leaves both buttons enabled and stores no users.
                Assert.True(telefono.Vista<Button>("btnEntrar").IsEnabled);
                Assert.True(telefono.Vista<Button>("btnSincronizarBD").IsEnabled);
                Assert.Equal(0, new ClsUsuario().Count());
            }
        }
    }
}
