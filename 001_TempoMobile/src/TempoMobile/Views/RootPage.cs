/*
 * Flyout page whose title, flyout, detail, open state and icon all come from BindingContext
 * properties. MasterPage and DetailPage are bindable wrappers whose change callbacks copy each new
 * value into the base Flyout and Detail.
 */
using Xamarin.Forms;

namespace TempoMobile.Views
{
	public class RootPage : FlyoutPage
	{
		/// <summary>
		/// The callback runs only when the value changes. Assigning base.Detail somewhere else does
		/// not update DetailPage, so GetDetail returns the last value that was set or bound.
		/// </summary>
		public static readonly BindableProperty DetailPageProperty = BindableProperty.Create<RootPage, Page>(p => p.DetailPage, default(Page), BindingMode.OneWay, null,
			(bindable, oldValue, newValue) =>
			{
				((RootPage)bindable).SetDetail(newValue);
			});

		public static readonly BindableProperty MasterPageProperty = BindableProperty.Create<RootPage, Page>(p => p.MasterPage, default(Page), BindingMode.OneWay, null,
			(bindable, oldValue, newValue) =>
			{
				((RootPage)bindable).SetFlyout(newValue);
			});

		public RootPage()
		{
			this.SetBinding(TitleProperty, "Title");
			this.SetBinding(MasterPageProperty, "Master");
			// TwoWay means a direct set of DetailPage is pushed back to the context's Detail.
			this.SetBinding(DetailPageProperty, "Detail", BindingMode.TwoWay);
			this.SetBinding(IsPresentedProperty, "IsPresented", BindingMode.TwoWay);
			this.SetBinding(IconProperty, "Icon");
		}

		public Page DetailPage
		{
			get { return (Page)GetValue(DetailPageProperty); }
			set { SetValue(DetailPageProperty, value); }
		}

		public Page MasterPage
		{
			get { return (Page)GetValue(MasterPageProperty); }
			set { SetValue(MasterPageProperty, value); }
		}

		public Page GetDetail()
		{
			return DetailPage;
		}

		void SetDetail(Page pg)
		{
			base.Detail = pg;
		}

		void SetFlyout(Page pg)
		{
			base.Flyout = pg;
		}
	}
}
