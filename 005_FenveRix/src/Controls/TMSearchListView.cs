/*
 * A paged list whose header is a search bar. Every ItemsSource assigned from outside is kept in
 * _items as the full list. Typing filters that list locally and assigns the result back to
 * ItemsSource, while the search button hands the text to ClickCommand in server mode. The
 * _filtering flag lets OnPropertyChanged tell its own assignments from outside ones. The search
 * bar text and SearchText mirror each other through TextChanged and SearchText's change callback.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// Lista paginada con buscador en la cabecera: filtra sus elementos por las propiedades indicadas
    /// o, si IsServerSearch, pasa el texto al ClickCommand para que busque el servidor.
    /// </summary>
    public class TMSearchListView<T> : PagedListView where T : class
    {
        public static readonly BindableProperty SearchPlaceHolderProperty =
            BindableProperty.Create(nameof(SearchPlaceHolder), typeof(string), typeof(TMSearchListView<T>), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TMSearchListView<T>)bindable)._searchBar.Placeholder = (string)newValue);

        /// <summary>
        /// Setting this from a binding writes the search bar, whose TextChanged writes the same
        /// value back, causing no further change, and runs the local filter.
        /// </summary>
        public static readonly BindableProperty SearchTextProperty =
            BindableProperty.Create(nameof(SearchText), typeof(string), typeof(TMSearchListView<T>), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TMSearchListView<T>)bindable)._searchBar.Text = (string)newValue);

        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(TMSearchListView<T>));

        public string SearchPlaceHolder
        {
            get => (string)GetValue(SearchPlaceHolderProperty);
            set => SetValue(SearchPlaceHolderProperty, value);
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        public bool IsServerSearch { get; set; }

        readonly string[] _searchPropertyNames;
        readonly SearchBar _searchBar;
        IList _items;
        bool _filtering;

        /// <summary>
        /// Each name is a public property of T read by reflection; a name that T lacks matches
        /// nothing.
        /// </summary>
        public TMSearchListView(ListViewCachingStrategy cachingStrategy, params string[] searchPropertyNames) : base(cachingStrategy)
        {
            _searchPropertyNames = searchPropertyNames;

            _searchBar = new SearchBar();
            _searchBar.TextChanged += (sender, e) =>
            {
                SearchText = e.NewTextValue;
                PerformSearch(e.OldTextValue, e.NewTextValue);
            };
            _searchBar.SearchButtonPressed += (sender, e) => ServerSearch(string.Empty, _searchBar.Text);
            Header = _searchBar;
        }

        /// <summary>
        /// Búsqueda local: muestra los elementos con alguna de las propiedades de búsqueda que contiene el texto.
        /// </summary>
        public void PerformSearch(string oldText, string newText)
        {
            // _items is null until an IList is assigned as ItemsSource, so any other kind of
            // source is never filtered.
            if (IsServerSearch || _items == null)
                return;

            // Blank text restores the full list; otherwise matching ignores case and outer spaces,
            // so " Mesa " matches a value "sobremesa".
            var texto = newText?.Trim().ToLowerInvariant();
            var filtrados = string.IsNullOrEmpty(texto)
                ? _items
                : _items.Cast<T>().Where(item => _searchPropertyNames.Any(name =>
                    typeof(T).GetProperty(name)?.GetValue(item)?.ToString().ToLowerInvariant().Contains(texto) == true)).ToList();

            // Without the flag, OnPropertyChanged would store the filtered list as the full one,
            // and the next search would narrow it further.
            _filtering = true;
            ItemsSource = filtrados;
            _filtering = false;
        }

        /// <summary>
        /// Búsqueda en el servidor: ejecuta ClickCommand con el texto buscado.
        /// </summary>
        public void ServerSearch(string oldText, string newText)
        {
            // Does nothing outside server mode, or when the command is missing or refuses the
            // text.
            if (IsServerSearch && ClickCommand != null && ClickCommand.CanExecute(newText))
                ClickCommand.Execute(newText);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ItemsSourceProperty.PropertyName && !_filtering)
                _items = ItemsSource as IList;
        }
    }
}
