using Xamarin.Forms;

namespace TempoMobile.Effects
{
    /// <summary>
    /// Borde de una vista (propiedades adjuntas que lee el renderizador de cada plataforma).
    /// </summary>
    public static class Border
    {
        public static readonly BindableProperty OnProperty = BindableProperty.CreateAttached("On", typeof(bool), typeof(Border), false);
        public static readonly BindableProperty RadiusProperty = BindableProperty.CreateAttached("Radius", typeof(double), typeof(Border), 0d);
        public static readonly BindableProperty WidthProperty = BindableProperty.CreateAttached("Width", typeof(double), typeof(Border), 0d);
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(Border), Color.Default);
    }
}
