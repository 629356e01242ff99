/*
 * Bind wraps the path, mode and converter in a Binding, sets it on the target property and returns
 * the same object.
 */
using Xamarin.Forms;

namespace FenveRix.Extensions
{
    /// <summary>
    /// Enlaces que devuelven el propio objeto, para encadenarlos al crearlo.
    /// </summary>
    public static class BindableObjectExtensions
    {
        public static T Bind<T>(this T bindable, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
            where T : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter));
            return bindable;
        }

        /// <summary>
        /// Bind without a converter; the default mode leaves the direction to the target property.
        /// </summary>
        public static T SetBinding<T>(this T bindable, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default)
            where T : BindableObject
        {
            return bindable.Bind(targetProperty, path, mode);
        }
    }
}
