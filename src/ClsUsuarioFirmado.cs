/*
 * Stores one remembered sign-in, its alias and password, in its own table. It has helpers to test
 * for that row by key, to wipe the table and to read back its first row.
 */
namespace Welvano
{
    public class ClsUsuarioFirmado : ClsDataClass
    {
        public ClsUsuarioFirmado()
        {
            Tabla = typeof(ClsUsuarioFirmado).Name;
            CampoBusqueda = nameof(Usu_Alias);
        }

        [SQLite.PrimaryKey]
        public int ID_UsuarioFirmado { get; set; }
        public string Usu_Alias { get; set; }
        public string Usu_Contraseña { get; set; }
        
        public bool Exists()
        {
            return this.Exists("ID_UsuarioFirmado", ID_UsuarioFirmado);
        }

        // The table keeps only the remembered user, so its rows go whatever ID_UsuarioFirmado holds.
        public int Delete()
        {
            using (var db = new ClsDbSupport())
            {
                return db.Conexion.Execute(string.Format("DELETE FROM {0}", Tabla));
            }
        }

        public ClsUsuarioFirmado GetFirst()
        {
            var lista = GetFullList<ClsUsuarioFirmado>();
            // Returns at the first item; an empty table gives null, so callers must check the
            // result before using it.
            foreach (ClsUsuarioFirmado item in lista)
            {
                return item;
            }
            return null;
        }
    }
}
