using Xamarin.Forms;

namespace TempoMobile.Styles
{
    /// <summary>
    /// All members are static. Static readonly fields initialize in textual order, so the private
    /// base colours must stay above any field that copies them; moved below, those fields would get
    /// default(Color).
    /// </summary>
    public class Colores
    {
        public Colores()
        {
        }

        //Nuevos colores
        private static readonly Color TMBlueColor = Color.FromHex("22A3C9");
        private static readonly Color TMLightBlueColor = Color.FromHex("DFF0F5");
        /// <summary>
        /// FromHex ignores a leading '#', so this parses the same with or without it.
        /// </summary>
        private static readonly Color TMBlackBlueColor = Color.FromHex("#117E9E");

        public static readonly Color MenuBackgroundColor = Color.FromHex("3F83B0");
        public static readonly Color MenuLabelColor = Color.White;

        public static readonly Color OpcionesMenuColor = Color.White;

        /// <summary>
        /// Color is a struct, so each alias copies the base value once when the type initializes.
        /// Changing a base hex changes every alias built from it.
        /// </summary>
        public static readonly Color BarBackgroundColor = TMBlueColor;
            // Esto es el azul que hay que usar en el la barra de la tools bar (atrás)
        public static readonly Color FieldsBorderColor = TMBlackBlueColor;
            // Esto es el azul que hay que usar en el borde de los campos de texto
        public static readonly Color FieldsBackgroundColor = Color.White;
            // Esto es el blanco que hay que usar en el fondo de lo campos de texto
        public static readonly Color BaseBackgroundColor = TMBlueColor;
            // Esto es el azul que usamos en loos sitios en los que no se puede usar el gris
        public static readonly Color TitleColor = Color.White; // Color de los títulos de los header
        public static readonly Color WhiteTextColor = Color.White; // Color de los textos blancos por defecto
        public static readonly Color FieldsTextColor = TMBlueColor; // Color del texto en edición de los campos
        public static readonly Color ComunesSeparadorColor = TMBlueColor; // Separador de la página de Mis fichajes

        public static readonly Color DetailBackgroundColor = Color.White;

        /// <summary>
        /// These hex literals are repeated in MarcajesBotonEntradaColor and the
        /// PerfilUsuarioGuardar pair instead of sharing a field, so a palette change must edit each
        /// copy.
        /// </summary>
        public static readonly Color ButtonDisableColor = Color.FromHex("9E9DA1");
        public static readonly Color ButtonEnableColor = Color.FromHex("35C922");
        public static readonly Color ButtonVolverColor = Color.FromHex("C7C7C7");

        public static readonly Color BotoneraBackgroundColor = Color.White;

        public static readonly Color MarcajesRelojColor = TMBlueColor;
        public static readonly Color MarcajesFechaColor = Color.Gray;
        public static readonly Color MarcajesPrecisionColor = Color.Gray;
        public static readonly Color MarcajesLabelsColor = TMBlackBlueColor; // Azul oscuro
        public static readonly Color MarcajesEntradasBackgroundColor = Color.White; // Esto es el fondo de las entradas
        public static readonly Color MarcajesEntradasTextColor = TMBlueColor; //Texto que se escribe en las entradas
        public static readonly Color MarcajesBotonEntradaColor = Color.FromHex("35C922");
        public static readonly Color MarcajesBotonSalidaColor = Color.FromHex("C94822");
        public static readonly Color MarcajesBotonAutomaticoColor = Color.FromHex("84C6D9");

        public static readonly Color PerfilUsuarioNombreCompletoColor = TMBlackBlueColor;
        public static readonly Color PerfilUsuarioLabelsColor = TMBlackBlueColor;
        public static readonly Color PerfilUsuarioGuardarEnableColor = Color.FromHex("35C922");
        public static readonly Color PerfilUsuarioGuardarDisableColor = Color.FromHex("9E9DA1");

        public static readonly Color ConfiguracionInternaLabelsColor = TMBlackBlueColor;
        public static readonly Color ConfiguracionInternaTiempoEsperaColor = TMBlackBlueColor;

        public static readonly Color SeparadorTiempoEsperaColor = TMBlackBlueColor;

        //Listas
        public static readonly Color SearchListBackgroundColor = TMLightBlueColor;
        public static readonly Color SearchListSeparatorColor = TMBlueColor;
        public static readonly Color SearchListTextColor = Color.Black;
        public static readonly Color SearchListSearchEntryTextColor = Color.Black;
        public static readonly Color SearchListSearchEntryBackgroundColor = Color.White;
    }
}
