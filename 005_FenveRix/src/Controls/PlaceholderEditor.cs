/*
 * Editor that exposes PlaceholderColor under the name PlaceholderTextColor, with no extra logic.
 */
using Xamarin.Forms;

namespace FenveRix.Controls
{
    public class PlaceholderEditor : Editor
    {
        public Color PlaceholderTextColor
        {
            get => PlaceholderColor;
            set => PlaceholderColor = value;
        }
    }
}
