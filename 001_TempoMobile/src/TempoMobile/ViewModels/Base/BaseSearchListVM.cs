/*
 * Base for pages that list items of one type. Each time the page appears it clears the list and
 * reloads it through the derived class's GetItems, and it does the same on resume unless
 * pull-to-refresh was turned off. A selection queued with SetSelectedItem is applied again after
 * every load by matching with Equals. Every assignment to SelectedItem raises OnSelectedItem,
 * including the one ResetCommand makes to clear the selection.
 */
using FenveRix.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Base
{
    public abstract class BaseSearchListVM<T> : TMBaseViewModel where T: class
    {
        private T _initialSelectedItem;
        private T _selectedItem;
        private string _searchPlaceHolder;

        /// <summary>
        /// Starts empty so the first Clear() has a list to act on; after a load it may be the very
        /// list GetItems returned.
        /// </summary>
        private IList<T> _items = new List<T>();
        private readonly bool _allowPullToRefresh = true;
        private readonly bool _lookAfterNullResultSearch;

        public delegate void ItemSelectedEventHandler(object sender, T e);
        public event ItemSelectedEventHandler OnSelectedItem;

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                this.SetProperty(ref _selectedItem, value);
                // The event fires on every assignment, even when SetProperty finds the value
                // unchanged.
                if(this.OnSelectedItem != null)
                {
                    this.OnSelectedItem(this, value);
                }
            }
        }

        public string SearchPlaceHolder
        {
            get => _searchPlaceHolder;
            set => this.SetProperty(ref _searchPlaceHolder, value);
        }

        public IList<T> Items
        {
            get => _items;
            private set => this.SetProperty(ref _items, value);
        }

        protected BaseSearchListVM(bool requestBaseDataToServerOnNavigation) : this(requestBaseDataToServerOnNavigation, true) { }

        protected BaseSearchListVM(bool requestBaseDataToServerOnNavigation, bool requestBaseDataToServerOnResume) :
            base(null, requestBaseDataToServerOnNavigation, requestBaseDataToServerOnResume)
        {
            this.ResetCommand = new Command(ResetSelected);
        }

        /// <summary>
        /// allowPullToRefresh: vuelve a cargar la lista al volver a la aplicación; lookAfterNullResultSearch: una búsqueda sin lista da una lista vacía.
        /// </summary>
        protected BaseSearchListVM(bool allowPullToRefresh, bool lookAfterNullResultSearch, string titulo = null) : this(true)
        {
            // Chains to the one-argument constructor, which passes true for both base data flags;
            // a call from a subclass with two bools binds to the two-bool constructor above
            // instead, so this one runs only when a title is passed.
            _allowPullToRefresh = allowPullToRefresh;
            _lookAfterNullResultSearch = lookAfterNullResultSearch;
            Title = titulo;
        }

        protected abstract Task<IEnumerable<T>> GetItems();

        public ICommand ResetCommand { get; private set; }

        public async override Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            this.Items.Clear();
            await CargarItems();
        }

        protected override async Task OnResumeActionsAsync()
        {
            if (!_allowPullToRefresh) return;
            this.Items.Clear();
            await CargarItems();
        }

        public void SetSelectedItem(T selected)
        {
            // Only stored here; it is applied at the end of the next CargarItems.
            _initialSelectedItem = selected;
        }

        private async Task CargarItems()
        {
            var items = await this.GetItems();
            // A result that is already an IList<T> is kept as it is, other sequences are copied
            // with ToList, and a null result becomes an empty list only when
            // _lookAfterNullResultSearch is set.
            this.Items = items as IList<T> ?? items?.ToList() ?? (_lookAfterNullResultSearch ? new List<T>() : null);

            if (_initialSelectedItem != null)
            {
                this.SelectedItem = this.Items.FirstOrDefault(item => item.Equals(_initialSelectedItem));
            }
        }

        private void ResetSelected()
        {
            this.SelectedItem = default(T);
        }
    }
}
