/*
 * Each instance opens its own connection to Welvano.db3 in the personal folder and creates the
 * four tables there, so callers wrap it in using and Dispose closes it. actualizaBD downloads
 * users, buildings and apartments in that order from UrlServidor, using blocking HTTP calls, and
 * stores each row with insert-or-replace. It raises OnObteniendoInfo before each list and a
 * per-row progress event for the last two lists. Every outcome leaves its message in ErrorDesc,
 * which MsgBoxUltimoMensaje shows.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Xamarin.Forms;

namespace Welvano
{
    // The local SQLite database and its sync from the server.
    public class ClsDbSupport : IDisposable
    {
        // The sync server's address.
        public static string UrlServidor { get; set; } = "http://localhost:5080/";

        /// <summary>
        /// Static, so the value is shared by the many short-lived instances that each query
        /// creates.
        /// </summary>
        public static int ID_Usuario_Autenticado { get; set; }

        public event Action<string> OnObteniendoInfo;
        /// <summary>
        /// These progress events pass (rows stored so far, total rows), raised by Guarda after each
        /// row.
        /// </summary>
        public event Action<int, int> OnEdificioProcesado;
        public event Action<int, int> OnDeptoProcesado;

        public string ErrorDesc { get; private set; }

        public SQLiteConnection Conexion { get; }

        public ClsDbSupport()
        {
            // The tables are created on every open. The sqlite-net CreateTable only adds a table
            // that is missing, so repeated opens keep the stored rows.
            Conexion = new SQLiteConnection(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "Welvano.db3"));
            Conexion.CreateTable<ClsUsuario>();
            Conexion.CreateTable<ClsUsuarioFirmado>();
            Conexion.CreateTable<ClsEdificio>();
            Conexion.CreateTable<ClsDepto>();
        }

        public List<T> GetListDb<T>(string sentencia, params object[] valores) where T : new()
        {
            return Conexion.Query<T>(sentencia, valores);
        }

        public bool ExistenUsuarios()
        {
            // ErrorDesc is set only when no user row exists.
            if (Conexion.Table<ClsUsuario>().Count() > 0) { return true; }
            ErrorDesc = "No existen usuarios. Sincronice la base de datos.";
            return false;
        }

        public void MsgBoxUltimoMensaje(Page page)
        {
            // DisplayAlert is not awaited, so this returns before the alert is closed.
            page.DisplayAlert("Alerta", ErrorDesc, "OK");
        }

        public void UsuarioFirmado_Update(ClsUsuarioFirmado obj)
        {
            Conexion.InsertOrReplace(obj);
        }

        public void Depto_Update(ClsDepto depto)
        {
            Conexion.InsertOrReplace(depto);
        }

        // Downloads users, buildings and apartments. Returns true on error, with the reason in
        // ErrorDesc.
        public bool actualizaBD()
        {
            try
            {
                using (var http = new HttpClient { BaseAddress = new Uri(UrlServidor) })
                {
                    OnObteniendoInfo?.Invoke("Obteniendo usuarios.");
                    // The users are stored in one call with OR REPLACE, so a row with an existing
                    // primary key overwrites the old one. No per-row progress is raised for them.
                    Conexion.InsertAll(Descarga<ClsUsuario>(http, "Usuarios"), "OR REPLACE");

                    OnObteniendoInfo?.Invoke("Obteniendo edificios.");
                    // If a later download throws, the lists already stored stay in the database.
                    Guarda(Descarga<ClsEdificio>(http, "Edificios"), OnEdificioProcesado);

                    OnObteniendoInfo?.Invoke("Obteniendo departamentos.");
                    Guarda(Descarga<ClsDepto>(http, "Deptos"), OnDeptoProcesado);
                }
            }
            catch (Exception ex)
            {
                ErrorDesc = "No se pudo actualizar la base de datos: " + ex.Message;
                // Here true marks the failure and false marks success.
                return true;
            }
            ErrorDesc = "Base de datos actualizada.";
            return false;
        }

        private static List<T> Descarga<T>(HttpClient http, string lista)
        {
            HttpResponseMessage respuesta = http.GetAsync(lista).GetAwaiter().GetResult();
            // A non-success status throws here, and actualizaBD catches it.
            respuesta.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<T>>(respuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        private void Guarda<T>(List<T> lista, Action<int, int> procesado)
        {
            for (int i = 0; i < lista.Count; i++)
            {
                Conexion.InsertOrReplace(lista[i]);
                // The count starts at one, so a list of 3 reports (1,3), (2,3), (3,3).
                procesado?.Invoke(i + 1, lista.Count);
            }
        }

        public void Dispose()
        {
            // This closes the SQLite connection opened in the constructor.
            Conexion.Dispose();
        }
    }
}
