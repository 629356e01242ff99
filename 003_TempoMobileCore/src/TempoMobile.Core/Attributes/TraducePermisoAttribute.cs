/*
 * Stores four strings for a class, two IDI_ values and two Default_ values, all fixed by the
 * constructor and read-only afterwards.
 */
using System;

namespace TempoMobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TraducePermisoAttribute : Attribute
    {

        #region Propiedades
        public string IDI_NOMBRE_PERMISO { get; private set; }
        public string IDI_MAS_INFO_PERMISO { get; private set; }
        public string Default_IDI_NOMBRE_PERMISO { get; private set; }
        public string Default_IDI_MAS_INFO_PERMISO { get; private set; }
        #endregion Propiedades

        #region Metodos
        public TraducePermisoAttribute(string IDI_NOMBRE_PERMISO, string IDI_MAS_INFO_PERMISO, string Default_IDI_NOMBRE_PERMISO, string Default_IDI_MAS_INFO_PERMISO)
        {
            // The this. qualifier is required because each parameter shares its property's name;
            // without it the line would assign the parameter to itself and leave the property
            // null.
            this.IDI_NOMBRE_PERMISO = IDI_NOMBRE_PERMISO;
            this.IDI_MAS_INFO_PERMISO = IDI_MAS_INFO_PERMISO;
            this.Default_IDI_NOMBRE_PERMISO = Default_IDI_NOMBRE_PERMISO;
            this.Default_IDI_MAS_INFO_PERMISO = Default_IDI_MAS_INFO_PERMISO;
        }
        #endregion Metodos
    }
}
