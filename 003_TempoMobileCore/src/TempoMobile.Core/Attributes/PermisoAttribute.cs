/*
 * Lists the permissions an enum field requires, together with the operation that combines them.
 */
using System;
using TempoMobile.Core.Enumerations;

namespace TempoMobile.Core.Attributes
{
    public class PermisoAttribute : Attribute
    {
        #region Propiedades
        public eLogicalOperation LogicalOperation { get; private set; }
        public ePermisos[] Permisos { get; private set; }
        #endregion Propiedades

        #region Metodos
        /// <summary>
        /// Without an explicit operation the list is stored with And. Having no AttributeUsage, the
        /// attribute may go on any target by C# default, at most once per target.
        /// </summary>
        public PermisoAttribute(params ePermisos[] permisos) : 
            this(eLogicalOperation.And,permisos)
        {}

        public PermisoAttribute(eLogicalOperation logicalOperation, params ePermisos[] permisos)
        {
            LogicalOperation = logicalOperation;
            Permisos = permisos;
        }
        #endregion Metodos
    }
}
