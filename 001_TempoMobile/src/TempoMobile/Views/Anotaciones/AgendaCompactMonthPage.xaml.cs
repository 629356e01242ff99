/*
 * Builds the compact monthly agenda page from its XAML and, when either annotation-request
 * permission is enabled, adds an icon-only toolbar button that runs NewAnnotationCommand from the
 * binding context. Selecting a list row is undone right away, so rows never stay highlighted.
 */
using System.Diagnostics;

using Xamarin.Forms;

using FenveRix.Views;

namespace TempoMobile.Views.Anotaciones
{
    public partial class AgendaCompactMonthPage : BaseContentPage
    {
        public AgendaCompactMonthPage()
        {
            Stopwatch watch = Stopwatch.StartNew();
            InitializeComponent();
            // Without either permission the page has no add button at all.
            if (TempoMobile.Core.TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || TempoMobile.Core.TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
            {
                ToolbarItem miAgregar = new ToolbarItem()
                {
                    Priority = 1,
                    Order = ToolbarItemOrder.Primary,
                    Icon = "ic_toolbar_add.png"
                };
                // Icon-only text per platform; platforms not listed keep the default text.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        miAgregar.Text = null; break;
                    case Device.Android:
                        miAgregar.Text = null; break;
                    case Device.UWP:
                        miAgregar.Text = ""; break;
                }
                // Bound by path, so the command resolves against the page's BindingContext.
                miAgregar.SetBinding(MenuItem.CommandProperty, "NewAnnotationCommand");
                this.ToolbarItems.Add(miAgregar);
            }
            listView.ItemSelected += delegate(object sender, SelectedItemChangedEventArgs e)
            {
                // Clearing SelectedItem below fires ItemSelected again with null; this return
                // stops that second pass.
                if (e.SelectedItem == null)
                    return;
                var listView = (ListView)sender;
                listView.SelectedItem = null;
            };
            watch.Stop();
        }

        protected override void OnOrientantionChanged()
        {
            base.OnOrientantionChanged();
        }
    }
}
