/*
 * Maps the apartment table. The constructor sets the table name and search column that the
 * base-class queries use. The queries below filter by building, count apartments that already have
 * a current reading, and remove the photo file of a reading.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;

namespace Welvano
{
    public class ClsDepto : ClsDataClass
    {
        public ClsDepto()
        {
            // The class name is used because sqlite-net names the table after the class by
            // default.
            Tabla = typeof(ClsDepto).Name;
            CampoBusqueda = nameof(Dep_Nombre);
        }

        [PrimaryKey]
        public int ID_Depto { get; set; }

        public int ID_Edificio { get; set; }

        public string Dep_Nombre { get; set; }

        // The previous reading, and the one taken here (0 while not taken).
        public float Mle_Lectura { get; set; }
        public float Mle_Lectura_Actual { get; set; }

        public string Mle_Imagen_Ruta { get; set; }
        public DateTime Mle_Fecha_Lectura_Actual { get; set; }

        // The apartments of ID_Edificio when it is set, else all.
        public IEnumerable<ClsDepto> GetAutocompleteList()
        {
            AliasBusqueda = @",ID_Depto AS ID, Dep_Nombre AS Texto";
            // An ID_Edificio of 0 means no building is chosen, so the search covers all
            // apartments.
            if (ID_Edificio == 0) { return GetAutocompleteList<ClsDepto>(); }
            // The condition follows the LIKE ?, so ID_Edificio binds as the second parameter after
            // the search text.
            return GetAutocompleteList<ClsDepto>(" AND ID_Edificio = ?", ID_Edificio);
        }

        // "read/total" for the apartments of ID_Edificio; empty when it has none.
        public string ConLectura()
        {
            using (var db = new ClsDbSupport())
            {
                int total = db.Conexion.ExecuteScalar<int>("SELECT COUNT(*) FROM ClsDepto WHERE ID_Edificio = ?", ID_Edificio);
                if (total == 0) { return ""; }
                // A reading counts as taken once Mle_Lectura_Actual is above 0. For example, 3
                // read out of 10 apartments gives "3/10".
                int leidos = db.Conexion.ExecuteScalar<int>("SELECT COUNT(*) FROM ClsDepto WHERE ID_Edificio = ? AND Mle_Lectura_Actual > 0", ID_Edificio);
                return string.Format("{0}/{1}", leidos, total);
            }
        }

        public void Mle_Imagen_Ruta_Delete()
        {
            // File.Delete raises no error when the file is already gone. Mle_Imagen_Ruta itself is
            // left unchanged.
            if (!string.IsNullOrEmpty(Mle_Imagen_Ruta)) { File.Delete(Mle_Imagen_Ruta); }
        }
    }
}
