/*
 * Maps the building table. Autocomplete searches match Edi_Nombre and return ID_Edificio and
 * Edi_Nombre as the ID and Texto of each suggestion.
 */
using SQLite;
using System.Collections.Generic;

namespace Welvano
{
    public class ClsEdificio : ClsDataClass
    {
        public ClsEdificio()
        {
            Tabla = typeof(ClsEdificio).Name;
            CampoBusqueda = nameof(Edi_Nombre);
        }

        [PrimaryKey]
        public int ID_Edificio { get; set; }

        public string Edi_Nombre { get; set; }

        public IEnumerable<ClsEdificio> GetAutocompleteList()
        {
            AliasBusqueda = @",ID_Edificio AS ID, Edi_Nombre AS Texto";
            return GetAutocompleteList<ClsEdificio>();
        }
    }
}
