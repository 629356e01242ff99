// Stand-in for Xamarin.Forms: pages, navigation stacks and Appearing/Disappearing as pages are shown and hidden.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		IReadOnlyList<Page> ModalStack { get; }
		Task PushAsync(Page page);
		Task PushAsync(Page page, bool animated);
		Task<Page> PopAsync();
		Task<Page> PopAsync(bool animated);
		Task PopToRootAsync();
		Task PopToRootAsync(bool animated);
		Task PushModalAsync(Page page);
		Task PushModalAsync(Page page, bool animated);
		Task<Page> PopModalAsync();
		Task<Page> PopModalAsync(bool animated);
		void InsertPageBefore(Page page, Page before);
		void RemovePage(Page page);
	}

	public interface IPageContainer<out T> where T : Page
	{
		T CurrentPage { get; }
	}

	// An element's Navigation: the stack of the NavigationPage it sits in; modal pages go to the application.
	internal sealed class NavigationProxy : INavigation
	{
		readonly Element _owner;

		public NavigationProxy(Element owner)
		{
			_owner = owner;
		}

		NavigationPage Stack
		{
			get
			{
				for (var element = _owner; element != null; element = element.Parent)
					if (element is NavigationPage navigationPage)
						return navigationPage;
				throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
			}
		}

		static Application App => Application.Current ?? throw new InvalidOperationException("There is no Application");

		public IReadOnlyList<Page> NavigationStack
		{
			get
			{
				for (var element = _owner; element != null; element = element.Parent)
					if (element is NavigationPage navigationPage)
						return navigationPage.Pages.ToList();
				return new List<Page>();
			}
		}

		public IReadOnlyList<Page> ModalStack => Application.Current?.ModalPages.ToList() ?? new List<Page>();
		public Task PushAsync(Page page) => Stack.Push(page);
		/// <summary>
		/// The animated flag is ignored in every overload here, while in Xamarin.Forms it decides
		/// whether the platform animates the transition.
		/// </summary>
		public Task PushAsync(Page page, bool animated) => Stack.Push(page);
		public Task<Page> PopAsync() => Stack.Pop();
		public Task<Page> PopAsync(bool animated) => Stack.Pop();
		public Task PopToRootAsync() => Stack.PopToRoot();
		public Task PopToRootAsync(bool animated) => Stack.PopToRoot();
		public Task PushModalAsync(Page page) => App.PushModal(page);
		public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
		public Task<Page> PopModalAsync() => App.PopModal();
		public Task<Page> PopModalAsync(bool animated) => App.PopModal();
		public void InsertPageBefore(Page page, Page before) => Stack.InsertPageBefore(page, before);
		public void RemovePage(Page page) => Stack.RemovePage(page);
	}

	public class Page : VisualElement, IElementConfiguration<Page>
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
		public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(Page), null);
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

		IList<ToolbarItem> _toolbarItems;
		bool _isShown;

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public FileImageSource Icon
		{
			get { return (FileImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		public IList<ToolbarItem> ToolbarItems => _toolbarItems ?? (_toolbarItems = new ElementCollection<ToolbarItem>(this));

		internal bool IsShown => _isShown;

		public event EventHandler Appearing;
		public event EventHandler Disappearing;

		protected virtual void OnAppearing()
		{
		}

		protected virtual void OnDisappearing()
		{
		}

		// No dialog can be answered here: nobody is there to pick a button.
		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
		{
			// Xamarin.Forms shows a platform sheet and completes the task with the text of the
			// tapped button, but this stub always returns a faulted task.
			return Task.FromException<string>(new InvalidOperationException($"Nobody answered the action sheet '{title}'"));
		}

		public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);

		internal void SendAppearing()
		{
			if (_isShown)
				return;
			_isShown = true;
			OnAppearing();
			Appearing?.Invoke(this, EventArgs.Empty);
			foreach (var child in ShownChildren)
				child?.SendAppearing();
		}

		internal void SendDisappearing()
		{
			if (!_isShown)
				return;
			foreach (var child in ShownChildren)
				child?.SendDisappearing();
			_isShown = false;
			OnDisappearing();
			Disappearing?.Invoke(this, EventArgs.Empty);
		}

		// The pages a container shows while it is shown itself.
		internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();

		// Swaps a shown child: the old one disappears, the new one appears if this page is on screen.
		internal void ReplaceShown(Page oldPage, Page newPage)
		{
			if (!_isShown)
				return;
			oldPage?.SendDisappearing();
			newPage?.SendAppearing();
		}
	}

	public class TemplatedPage : Page
	{
	}

	[ContentProperty("Content")]
	public class ContentPage : TemplatedPage
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
			propertyChanged: (b, o, n) =>
			{
				((Element)b).RemoveLogicalChild((Element)o);
				((Element)b).AddLogicalChild((Element)n);
			});

		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}
	}

	public class NavigationPage : Page, IPageContainer<Page>
	{
		public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
		public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);
		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

		readonly List<Page> _pages = new List<Page>();

		public NavigationPage()
		{
		}

		public NavigationPage(Page root)
		{
			Push(root);
		}

		public Color BarBackgroundColor
		{
			get { return (Color)GetValue(BarBackgroundColorProperty); }
			set { SetValue(BarBackgroundColorProperty, value); }
		}

		public Color BarTextColor
		{
			get { return (Color)GetValue(BarTextColorProperty); }
			set { SetValue(BarTextColorProperty, value); }
		}

		public Page CurrentPage => _pages.LastOrDefault();

		Page RootPage => _pages.FirstOrDefault();

		internal IReadOnlyList<Page> Pages => _pages;

		internal override IEnumerable<Page> ShownChildren => new[] { CurrentPage };

		public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

		internal Task Push(Page page)
		{
			if (page == null)
				throw new ArgumentNullException(nameof(page));
			if (_pages.Contains(page))
				throw new InvalidOperationException("Page must not already be in the navigation stack");
			var old = CurrentPage;
			_pages.Add(page);
			AddLogicalChild(page);
			ReplaceShown(old, page);
			OnPropertyChanged(nameof(CurrentPage));
			return Task.CompletedTask;
		}

		internal Task<Page> Pop()
		{
			if (_pages.Count <= 1)
				return Task.FromResult<Page>(null);
			var popped = CurrentPage;
			_pages.Remove(popped);
			RemoveLogicalChild(popped);
			ReplaceShown(popped, CurrentPage);
			OnPropertyChanged(nameof(CurrentPage));
			return Task.FromResult(popped);
		}

		internal Task PopToRoot()
		{
			if (_pages.Count <= 1)
				return Task.CompletedTask;
			var old = CurrentPage;
			foreach (var page in _pages.Skip(1).ToList())
			{
				_pages.Remove(page);
				RemoveLogicalChild(page);
			}
			ReplaceShown(old, CurrentPage);
			OnPropertyChanged(nameof(CurrentPage));
			return Task.CompletedTask;
		}

		internal void InsertPageBefore(Page page, Page before)
		{
			// A null page is not rejected here and is inserted into the stack, whereas
			// Xamarin.Forms throws ArgumentNullException for a null page or before.
			if (!_pages.Contains(before))
				throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
			if (_pages.Contains(page))
				throw new ArgumentException("Cannot insert page which is already in the navigation stack", nameof(page));
			_pages.Insert(_pages.IndexOf(before), page);
			AddLogicalChild(page);
		}

		internal void RemovePage(Page page)
		{
			if (!_pages.Contains(page))
				throw new ArgumentException("Page to remove must be contained on this Navigation Page", nameof(page));
			if (page == CurrentPage && page == RootPage)
				throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
			if (page == CurrentPage)
			{
				Pop();
				return;
			}
			_pages.Remove(page);
			RemoveLogicalChild(page);
		}
	}

	public class FlyoutPage : Page
	{
		public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(FlyoutPage), false);

		Page _flyout;
		Page _detail;

		public bool IsPresented
		{
			get { return (bool)GetValue(IsPresentedProperty); }
			set { SetValue(IsPresentedProperty, value); }
		}

		public Page Flyout
		{
			get { return _flyout; }
			// Neither Flyout nor Detail rejects null in this stub, and Flyout accepts a page with
			// no Title. Xamarin.Forms throws in both cases.
			set { _flyout = Swap(_flyout, value); }
		}

		public Page Detail
		{
			get { return _detail; }
			set { _detail = Swap(_detail, value); }
		}

		internal override IEnumerable<Page> ShownChildren => new[] { _flyout, _detail };

		Page Swap(Page old, Page value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
		{
			if (old == value)
				return old;
			RemoveLogicalChild(old);
			AddLogicalChild(value);
			ReplaceShown(old, value);
			OnPropertyChanged(name);
			return value;
		}
	}

	public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
	{
		IList<T> _children;
		T _current;

		public IList<T> Children => _children ?? (_children = new ElementCollection<T>(this, p =>
		{
			if (CurrentPage == null)
				CurrentPage = p;
		}, p =>
		{
			if (CurrentPage == p)
				CurrentPage = _children.FirstOrDefault();
		}));

		public T CurrentPage
		{
			get { return _current; }
			set
			{
				if (_current == value)
					return;
				var old = _current;
				_current = value;
				ReplaceShown(old, value);
				OnPropertyChanged();
				OnCurrentPageChanged();
			}
		}

		internal override IEnumerable<Page> ShownChildren => new Page[] { _current };

		public event EventHandler CurrentPageChanged;

		protected virtual void OnCurrentPageChanged()
		{
			CurrentPageChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	public class TabbedPage : MultiPage<Page>
	{
	}
}
