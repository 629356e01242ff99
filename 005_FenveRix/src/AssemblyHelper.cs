using System.Reflection;
using Xamarin.Forms;

namespace FenveRix
{
    /// <summary>
    /// Reading CurrentAssembly before Application.Current is set throws NullReferenceException.
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// Ensamblado de la aplicación (el de la clase Application en curso), donde están sus recursos.
        /// </summary>
        public static Assembly CurrentAssembly => Application.Current.GetType().Assembly;
    }
}
