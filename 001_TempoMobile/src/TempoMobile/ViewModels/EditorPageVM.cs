/*
 * Backs a text editor page: bound text with a remaining-character counter, optional preset options
 * that replace the text when picked, and a reset. When the page disappears, an editable editor
 * hands its final text to OnTextEditorChanged subscribers, while a read-only one raises nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Editor de un texto (comentario, estado): al volver atrás avisa del texto escrito con OnTextEditorChanged.
    /// </summary>
    public class EditorPageVM : TMBaseViewModel
    {
        #region Events

        public delegate void TextEditorChangedEventHandler(object sender, string text);
        public event TextEditorChangedEventHandler OnTextEditorChanged;

        #endregion

        #region Fields

        private string _text;
        private bool _editable = true;
        private IEnumerable<string> _defaultOptions;
        private string _defaultOptionSelected;

        #endregion

        #region Properties

        public string Text
        {
            get => _text;
            set
            {
                // The counter and its color are derived from Text, so both are re-announced after
                // each change.
                SetProperty(ref _text, value);
                OnPropertyChanged(nameof(CharactersCounter));
                OnPropertyChanged(nameof(CharactersCounterColor));
            }
        }

        public bool Editable
        {
            get => _editable;
            set => SetProperty(ref _editable, value);
        }

        public string Placeholder { get; set; } = TMSettings.Textos.COMENTARIO;

        /// <summary>
        /// Null text counts as zero characters, and the result can go negative: five characters
        /// over the limit shows -5.
        /// </summary>
        public string CharactersCounter => (Usuario.COMENTARIO_ESTADO_MAX_LENGTH - (Text?.Length ?? 0)).ToString();

        /// <summary>
        /// Turns red only past the limit; exactly at the limit it stays gray.
        /// </summary>
        public Color CharactersCounterColor => (Text?.Length ?? 0) > Usuario.COMENTARIO_ESTADO_MAX_LENGTH ? Color.Red : Color.Gray;

        public IEnumerable<string> DefaultOptions
        {
            get => _defaultOptions;
            set
            {
                SetProperty(ref _defaultOptions, value);
                // HasDefaultOptions is computed, so it has to be re-announced whenever the options
                // change.
                OnPropertyChanged(nameof(HasDefaultOptions));
            }
        }

        public bool HasDefaultOptions => DefaultOptions != null && DefaultOptions.Any();

        public string DefaultOptionsHeaderName { get; set; }

        public string DefaultOptionSelected
        {
            get => _defaultOptionSelected;
            set
            {
                SetProperty(ref _defaultOptionSelected, value);
                // A null selection leaves the text as is; any other pick overwrites what was
                // typed, which also refreshes the counter.
                if (value != null)
                {
                    Text = value;
                }
            }
        }

        public ICommand ResetCommand => new Command(() => Text = string.Empty);

        #endregion

        #region Constructor

        public EditorPageVM() : base(TMSettings.Textos.COMENTARIO, false, false)
        {
        }

        #endregion

        #region Lifecycle

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            // Editable false skips the event, so a read-only view never writes back; subscribers
            // run synchronously inside the disappearing step.
            if (Editable)
            {
                OnTextEditorChanged?.Invoke(this, Text);
            }
        }

        #endregion
    }
}
