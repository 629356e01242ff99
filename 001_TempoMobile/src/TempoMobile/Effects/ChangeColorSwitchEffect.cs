/*
 * Declares three attached Color properties for a Switch, each defaulting to Color.Default, with
 * setters that store a value on any BindableObject; no getters are declared, so readers call
 * GetValue with the property itself.
 */
using Xamarin.Forms;

namespace TempoMobile.Effects
{
    /// <summary>
    /// Colores de un Switch (propiedades adjuntas que lee el renderizador de cada plataforma).
    /// </summary>
    public static class ChangeColorSwitchEffect
    {
        public static readonly BindableProperty TrueColorProperty = BindableProperty.CreateAttached("TrueColor", typeof(Color), typeof(ChangeColorSwitchEffect), Color.Default);
        public static readonly BindableProperty FalseColorProperty = BindableProperty.CreateAttached("FalseColor", typeof(Color), typeof(ChangeColorSwitchEffect), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.CreateAttached("ThumbColor", typeof(Color), typeof(ChangeColorSwitchEffect), Color.Default);

        /// <summary>
        /// The value is set locally on the given view; a null view throws NullReferenceException,
        /// since the call is made on it.
        /// </summary>
        public static void SetTrueColor(BindableObject view, Color color) => view.SetValue(TrueColorProperty, color);
        public static void SetFalseColor(BindableObject view, Color color) => view.SetValue(FalseColorProperty, color);
        public static void SetThumbColor(BindableObject view, Color color) => view.SetValue(ThumbColorProperty, color);
    }
}
