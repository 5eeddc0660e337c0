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

        public int Delete()
        {
            return 0;
        }

        public ClsUsuarioFirmado GetFirst()
        {
            var lista = GetFullList<ClsUsuarioFirmado>();
            foreach (ClsUsuarioFirmado item in lista)
            {
                return item;
            }
            return null;
        }
    }
}
