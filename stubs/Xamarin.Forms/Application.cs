// Stand-in for Xamarin.Forms: Application (Current, MainPage shown on set, modal stack, resources, theme, lifecycle).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public class Application : Element
	{
		Page _mainPage;
		ResourceDictionary _resources;
		readonly List<Page> _modalPages = new List<Page>();

		public Application()
		{
			Current = this;
		}

		public static Application Current { get; set; }

		public Page MainPage
		{
			get { return _mainPage; }
			set
			{
				if (_mainPage == value)
					return;
				var old = _mainPage;
				_mainPage = value;
				if (_modalPages.Count == 0)
					old?.SendDisappearing();
				RemoveLogicalChild(old);
				AddLogicalChild(value);
				// The Android window lays the page out on the phone's screen (1080 x 1920 px at density 3).
				value?.SetValue(VisualElement.WidthProperty, 360d);
				value?.SetValue(VisualElement.HeightProperty, 640d);
				if (_modalPages.Count == 0)
					value?.SendAppearing();
				OnPropertyChanged();
			}
		}

		public ResourceDictionary Resources
		{
			get { return _resources ?? (_resources = new ResourceDictionary()); }
			set { _resources = value; }
		}

		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		// The device's theme; whoever drives the app may change it.
		public OSAppTheme RequestedTheme { get; set; } = OSAppTheme.Light;

		internal IReadOnlyList<Page> ModalPages => _modalPages;

		protected virtual void OnStart()
		{
		}

		protected virtual void OnSleep()
		{
		}

		protected virtual void OnResume()
		{
		}

		// Called by the platform host (the Android activity) when the app starts.
		public void SendStart() => OnStart();

		internal Task PushModal(Page page)
		{
			(_modalPages.LastOrDefault() ?? MainPage)?.SendDisappearing();
			_modalPages.Add(page);
			page.Parent = this;
			page.SendAppearing();
			return Task.CompletedTask;
		}

		internal Task<Page> PopModal()
		{
			if (_modalPages.Count == 0)
				throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
			var page = _modalPages.Last();
			_modalPages.Remove(page);
			page.SendDisappearing();
			(_modalPages.LastOrDefault() ?? MainPage)?.SendAppearing();
			return Task.FromResult(page);
		}
	}
}
