/*
 * ContentView whose content is a single Button. It exposes Text, Command, Image, TextColor and
 * BackgroundButtonColor as bindable properties, and each property's change callback copies the new
 * value onto the inner button. Reading a property returns the bindable value, not the button's, so
 * anything that sets the button directly will make the two differ.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// Botón con imagen y texto dentro de un ContentView (el Padding y el BackgroundColor del contenedor hacen de borde).
    /// </summary>
    public class SMButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SMButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SMButton)bindable)._button.Text = (string)newValue);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SMButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SMButton)bindable)._button.Command = (ICommand)newValue);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(FileImageSource), typeof(SMButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SMButton)bindable)._button.Image = (FileImageSource)newValue);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SMButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SMButton)bindable)._button.TextColor = (Color)newValue);

        public static readonly BindableProperty BackgroundButtonColorProperty =
            BindableProperty.Create(nameof(BackgroundButtonColor), typeof(Color), typeof(SMButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SMButton)bindable)._button.BackgroundColor = (Color)newValue);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public FileImageSource Image
        {
            get => (FileImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color BackgroundButtonColor
        {
            get => (Color)GetValue(BackgroundButtonColorProperty);
            set => SetValue(BackgroundButtonColorProperty, value);
        }

        /// <summary>
        /// Created in the constructor, before any property value can be set on the instance, so the
        /// callbacks above always find it assigned.
        /// </summary>
        readonly Button _button;

        public SMButton()
        {
            _button = new Button();
            // The button is the only content.
            Content = _button;
        }
    }
}
