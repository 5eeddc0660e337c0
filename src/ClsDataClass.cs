using SQLite;
using System;
using System.Collections.Generic;

namespace Welvano
{
    // Base of the table classes: the search settings of their autocomplete, the last error, and
    // the queries they share. Each query opens and closes its own connection.
    public class ClsDataClass : IDisposable
    {
        [Ignore]
        public string Tabla { get; set; }
        [Ignore]
        public string CampoBusqueda { get; set; }
        [Ignore]
        public string AliasBusqueda { get; set; }
        [Ignore]
        public string TextoBusqueda { get; set; }
        [Ignore]
        public string Sentencia { get; set; }
        [Ignore]
        public string ErrorDesc { get; set; }
        [Ignore]
        public string ID { get; set; }
        [Ignore]
        public string Texto { get; set; }

        // The columns ID and Texto of an autocomplete query; they are not table columns, so they
        // are read apart from the row.
        private class ClsAlias
        {
            public string ID { get; set; }
            public string Texto { get; set; }
        }

        public bool Exists(string campo, object valor)
        {
            using (var db = new ClsDbSupport())
            {
                return db.Conexion.ExecuteScalar<int>(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = ?", Tabla, campo), valor) > 0;
            }
        }

        public int Count()
        {
            Sentencia = string.Format("SELECT COUNT(*) FROM {0}", Tabla);
            return GetDato<int>();
        }

        public T GetDato<T>()
        {
            using (var db = new ClsDbSupport())
            {
                return db.Conexion.ExecuteScalar<T>(Sentencia);
            }
        }

        public IEnumerable<T> GetFullList<T>() where T : new()
        {
            using (var db = new ClsDbSupport())
            {
                return db.GetListDb<T>(string.Format("SELECT * FROM {0}", Tabla));
            }
        }

        // Rows whose CampoBusqueda contains TextoBusqueda (which comes with its quotes doubled),
        // restricted by condicion when given.
        public IEnumerable<T> GetAutocompleteList<T>(string condicion = "", params object[] valores) where T : ClsDataClass, new()
        {
            string sentencia = string.Format("SELECT *{0} FROM {1} WHERE {2} LIKE ?{3}", AliasBusqueda, Tabla, CampoBusqueda, condicion);
            var parametros = new List<object> { "%" + (TextoBusqueda ?? "").Replace("''", "'") + "%" };
            parametros.AddRange(valores);

            using (var db = new ClsDbSupport())
            {
                List<T> lista = db.GetListDb<T>(sentencia, parametros.ToArray());
                List<ClsAlias> alias = db.GetListDb<ClsAlias>(sentencia, parametros.ToArray());
                for (int i = 0; i < lista.Count; i++)
                {
                    lista[i].ID = alias[i].ID;
                    lista[i].Texto = alias[i].Texto;
                }
                return lista;
            }
        }

        public bool SetError(int codigo, string descripcion)
        {
            ErrorDesc = descripcion;
            return codigo == 0;
        }

        public override string ToString()
        {
            return Texto;
        }

        public void Dispose()
        {
        }
    }
}
