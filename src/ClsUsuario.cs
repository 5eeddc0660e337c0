/*
 * Maps a user row for SQLite storage and checks a login. validaAcceso hashes the entered password
 * with ClsCrypExt.DoubleHashString and counts rows matching the alias and hash. On a match it
 * loads those rows and records the user's ID in the static ClsDbSupport.ID_Usuario_Autenticado.
 * Tabla, CampoBusqueda and AliasBusqueda steer the base class's lookups.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Welvano
{
    public class ClsUsuario : ClsDataClass
    {
        public ClsUsuario()
        {
            Tabla = typeof(ClsUsuario).Name;
            CampoBusqueda = nameof(Usu_Concatenado);
        }

        [PrimaryKey]
        public int ID_Usuario { get; set; }

        public string Usu_Concatenado { get; set; }
        
        public string Usu_Alias{ get; set; }
        public string Usu_Contraseña{ get; set; }

        [Ignore]
        public IEnumerable<ClsUsuario> lstUsuarioConcatenado { get; set; }

        public bool Exists()
        {
            return Exists("ID_Usuario", ID_Usuario);
        }

        public override string ToString()
        {
            return Usu_Concatenado;
        }

        public IEnumerable<ClsUsuario> GetAutocompleteList()
        {
            CampoBusqueda = nameof(Usu_Concatenado);
            // Exposes the key and display text under the names ID and Texto for the autocomplete
            // rows.
            AliasBusqueda = @",ID_Usuario AS ID, Usu_Concatenado AS Texto";
            return GetAutocompleteList<ClsUsuario>();
        }

        internal bool validaAcceso()
        {
            // Doubling single quotes keeps an alias such as O'Neil (sent as O''Neil) inside the
            // quoted SQL literal; a null alias stays null.
            string alias = Usu_Alias?.Replace("'", "''");

            Sentencia = string.Format(
                    @"SELECT COUNT(*) FROM {0} WHERE Usu_Alias = '{1}' AND Usu_Contraseña = '{2}'"
                    , Tabla
                    , alias
                    , ClsCrypExt.DoubleHashString(Usu_Contraseña)
                );
            // The rows are loaded only when the count is above zero; otherwise nothing more is
            // queried and code 1 is set.
            if (GetDato<int>() > 0)
            {
                Sentencia = string.Format(
                        @"SELECT * FROM {0} WHERE Usu_Alias = '{1}' AND Usu_Contraseña = '{2}'"
                        , Tabla
                        , alias
                        , ClsCrypExt.DoubleHashString(Usu_Contraseña)
                    );

                using (ClsDbSupport dbSupport = new ClsDbSupport())
                {
                    lstUsuarioConcatenado = dbSupport.GetListDb<ClsUsuario>(Sentencia);

                    // If several rows match, the last one's ID is the one left in the shared
                    // static field.
                    foreach (var item in lstUsuarioConcatenado)
                    {
                        ClsDbSupport.ID_Usuario_Autenticado = item.ID_Usuario;
                    }

                }
                return SetError(0, "Bienvenido.");
            }
            else
            {
                return SetError(1, "Nombre de usuario o contraseña no válidos.");
            }
        }
    }
}
