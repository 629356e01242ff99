/*
 * Builds a tabbed screen that shows validation annotations split into five lists: all, pending,
 * approved, denied and deleted. The page title, a selection toolbar item, the tab-change command
 * and each tab's title are bound by property name, so they resolve against the page's binding
 * context, which the child tabs inherit. Each tab wraps one ValidationsListView in a filling grid
 * inside its own ContentPage. The tabs are added in a fixed order, and the screen then opens on
 * the pending tab.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TempoMobile.Core;
using Autofac;
using Microsoft.AppCenter.Analytics;
using TempoMobile.Controls;
using FenveRix.Controls;

namespace TempoMobile.Views.Anotaciones
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ValidationListPage : ExtendedTabbedPage
	{
        public ValidationListPage ()
		{
            InitializeComponent ();

            //Binding de Page
            this.SetBinding(Page.TitleProperty, "Title");


            //ToolbarItem para seleccion de items de la lista para masivo
            HideableToolbarItem seleccionMasivo = new HideableToolbarItem() { Parent = this, Text = TMSettings.Textos.SELECCION };
            // The toolbar item runs the view model's ChangeMasivoCommand, and its visibility
            // follows SeleccionMasivoIsPossible, so it only appears when the bound view model
            // allows selecting items for bulk actions.
            seleccionMasivo.SetBinding(HideableToolbarItem.CommandProperty, "ChangeMasivoCommand");
            seleccionMasivo.SetBinding(HideableToolbarItem.IsVisibleProperty, "SeleccionMasivoIsPossible");
            this.ToolbarItems.Add(seleccionMasivo);

            // Tab switches are forwarded to the view model's CurrentPageChangedCommand, so the
            // view model can react to whichever tab is shown.
            this.SetBinding(ExtendedTabbedPage.CurrentPageChangedCommandProperty, "CurrentPageChangedCommand");

            //Creacion del las vistas de listas de anotaciones
            ValidationsListView vluValidaciones = new ValidationsListView("Annotations", "SinAnotaciones", "validacion", nameof(ViewModels.Anotaciones.ValidationsPageVM.IsActiveTodas),  nameof(ViewModels.Anotaciones.ValidationsPageVM.Total), true, true);
            ValidationsListView vluPendientes = new ValidationsListView("AnnotationsPendientes", "SinAnotaciones", "validacion", nameof(ViewModels.Anotaciones.ValidationsPageVM.IsActivePendientes),  nameof(ViewModels.Anotaciones.ValidationsPageVM.Total), true, true);
            ValidationsListView vluAprobadas = new ValidationsListView("AnnotationsAprobadas", "SinAnotaciones", "validacion", nameof(ViewModels.Anotaciones.ValidationsPageVM.IsActiveAprobadas),  nameof(ViewModels.Anotaciones.ValidationsPageVM.Total), true, false);
            ValidationsListView vluDenegadas = new ValidationsListView("AnnotationsDenegadas", "SinAnotaciones", "validacion", nameof(ViewModels.Anotaciones.ValidationsPageVM.IsActiveDenegadas),  nameof(ViewModels.Anotaciones.ValidationsPageVM.Total), true, false);
            ValidationsListView vluEliminadas = new ValidationsListView("AnnotationsEliminadas", "SinAnotaciones", "validacion", nameof(ViewModels.Anotaciones.ValidationsPageVM.IsActiveEliminadas),  nameof(ViewModels.Anotaciones.ValidationsPageVM.Total), true, false);

            // The grid fills the page so the list can take the whole tab. The icon is fixed, while
            // the title comes from a bound label property.
            ContentPage cngPendientes = new ContentPage() { Icon = "ic_tab_pendientes.png", Content = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { vluPendientes } } };
            cngPendientes.SetBinding(Page.TitleProperty, "PendientesTabLabel");

            ContentPage cngAprobadas = new ContentPage() { Icon = "ic_tab_aprobadas.png", Content = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { vluAprobadas } } };
            cngAprobadas.SetBinding(Page.TitleProperty, "AprobadasTabLabel");

            ContentPage cngDenegadas = new ContentPage() { Icon = "ic_tab_denegadas.png", Content = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { vluDenegadas } } };
            cngDenegadas.SetBinding(Page.TitleProperty, "DenegadasTabLabel");

            ContentPage cngEliminadas = new ContentPage() { Icon = "ic_tab_eliminadas.png", Content = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { vluEliminadas } } };
            cngEliminadas.SetBinding(Page.TitleProperty, "EliminadasTabLabel");

            ContentPage cngTodos = new ContentPage() { Icon = "ic_tab_validaciones.png", Content = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { vluValidaciones } } };
            cngTodos.SetBinding(Page.TitleProperty, "TodasTabLabel");

            // The add order sets the tab order, so the all tab comes first even though its page is
            // built last.
            Children.Add(cngTodos);
            Children.Add(cngPendientes);
            Children.Add(cngAprobadas);
            Children.Add(cngDenegadas);
            Children.Add(cngEliminadas);

            // This runs after all tabs are added, so the pending page is already a child when it
            // becomes the tab shown at startup instead of the first tab.
            this.CurrentPage = cngPendientes;
        }

    }
}
