/*
 * Tags an enum field with an integer order, set once by the constructor. eMenuTM gives several
 * members the same order, such as 0 for two of them.
 */
using System;

namespace TempoMobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple =false)]
    public class AllowInitialPageMenuOptionAttribute : Attribute
    {
        #region Propiedades
        public int Orden { get; private set; }        
        #endregion Propiedades

        #region Metodos
        public AllowInitialPageMenuOptionAttribute(int orden)
        {
            Orden = orden;
        }
        #endregion Metodos
    }
}
