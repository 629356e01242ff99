/*
 * Names an image for an enum field, fixed at construction; every eMenuTM member carries one, and
 * different members may share the same name.
 */
using System;

namespace TempoMobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field,AllowMultiple =false)]
    public class MenuOptionImageAttribute : Attribute
    {
        #region Propiedades
        public string ImageName { get; private set; }
        #endregion Propiedades

        #region Metodos
        public MenuOptionImageAttribute(string image)
        {
            ImageName = image;
        }
        #endregion Metodos
    }
}
