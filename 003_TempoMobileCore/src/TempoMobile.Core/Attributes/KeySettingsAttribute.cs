/*
 * Binds an enum field to a string key fixed at construction; eParametroConfiguracion and ePermisos
 * give every member one, and each alias repeats its original's key.
 */
using System;

namespace TempoMobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class KeySettingsAttribute : Attribute
    {
        #region Propiedades
        public string Key { get; private set; }
        #endregion Propiedades

        #region Metodos
        public KeySettingsAttribute(string key)
        {
            Key = key;
        }
        #endregion Metodos
    }
}
