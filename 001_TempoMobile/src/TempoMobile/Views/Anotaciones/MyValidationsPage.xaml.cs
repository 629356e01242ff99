/*
 * Builds a five-tab page of annotation lists, each tab a ContentPage wrapping a Grid with one
 * MyValidationsListView. The page title, a tab-change command and each tab title are bound by
 * property path to the page's binding context, which the child tab pages inherit. The lists differ
 * only in their first and fourth string arguments, so each tab's data and activity flag come from
 * different context properties. Tabs appear in the order they are added to Children, and the
 * constructor ends by selecting the second tab.
 */
using Xamarin.Forms;

using FenveRix.Views;
using FenveRix.Controls;

using TempoMobile.Controls;
using TempoMobile.Services;

namespace TempoMobile.Views.Anotaciones
{
    public partial class MyValidationsPage : ExtendedTabbedPage
    {
        #region [ Constructors ]

        /// <summary>
        /// The order of the Children.Add calls below fixes the tab order: Todas, Pendientes,
        /// Aprobadas, Denegadas, Eliminadas.
        /// </summary>
        public MyValidationsPage()
        {
            // Runs first so the XAML-declared state is in place before the bindings and tabs below
            // are added.
            InitializeComponent();

            // Necesario para llamar a OnPropertyChanged
            SetBinding(ContentPage.TitleProperty, "Title");

            // Binds the tab page's command property to the CurrentPageChangedCommand path, so the
            // command comes from whatever object is the binding context.
            SetBinding(ExtendedTabbedPage.CurrentPageChangedCommandProperty, "CurrentPageChangedCommand");

            // Layouts
            MyValidationsListView listTodas = new MyValidationsListView("Annotations", "SinAnotaciones", "mis_validaciones", "IsActiveTodas", "Total", false);
            // Same arguments as listTodas except the first and fourth strings; the variables
            // listEnviadas and listBorradores hold the Aprobadas and Denegadas lists.
            MyValidationsListView listRevisar = new MyValidationsListView("AnnotationsPendientes", "SinAnotaciones", "mis_validaciones", "IsActivePendientes", "Total", false);
            MyValidationsListView listEnviadas = new MyValidationsListView("AnnotationsAprobadas", "SinAnotaciones", "mis_validaciones", "IsActiveAprobadas", "Total", false);
            MyValidationsListView listBorradores = new MyValidationsListView("AnnotationsDenegadas", "SinAnotaciones", "mis_validaciones", "IsActiveDenegadas", "Total", false);
            MyValidationsListView listEliminadas = new MyValidationsListView("AnnotationsEliminadas", "SinAnotaciones", "mis_validaciones", "IsActiveEliminadas", "Total", false);

            // Tab de todas las anotaciones
            var gridTodas = new ContentPage
            {
                Icon = (FileImageSource)"ic_tab_mis_validaciones.png",
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { listTodas }
                }
            };
            // No source is given, so TodasTabLabel resolves against the binding context the tab
            // page inherits from this page.
            gridTodas.SetBinding(BaseContentPage.TitleProperty, "TodasTabLabel");
            Children.Add(gridTodas);

            // Tab de anotaciones pendientes de revisar
            var gridRevisar = new ContentPage
            {
                Icon = (FileImageSource)"ic_tab_pendientes.png",
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { listRevisar }
                }
            };
            gridRevisar.SetBinding(BaseContentPage.TitleProperty, "PendientesTabLabel");
            Children.Add(gridRevisar);

            // Tab de las anotaciones aprobadas
            var gridEnviadas = new ContentPage
            {
                Icon = (FileImageSource)"ic_tab_aprobadas.png",
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { listEnviadas }
                }
            };
            gridEnviadas.SetBinding(BaseContentPage.TitleProperty, "AprobadasTabLabel");
            Children.Add(gridEnviadas);

            // Tab de las anotaciones denegadas
            var gridBorradores = new ContentPage
            {
                Icon = (FileImageSource)"ic_tab_denegadas.png",
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { listBorradores }
                }
            };
            gridBorradores.SetBinding(BaseContentPage.TitleProperty, "DenegadasTabLabel");
            Children.Add(gridBorradores);

            // Tab de las anotaciones eliminadas
            var gridEliminadas = new ContentPage
            {
                Icon = (FileImageSource)"ic_tab_eliminadas.png",
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { listEliminadas }
                }
            };
            gridEliminadas.SetBinding(ContentPage.TitleProperty, "EliminadasTabLabel");
            Children.Add(gridEliminadas);

            // Opens on the pending-review tab, the second child, instead of the first tab that a
            // tabbed page would otherwise show.
            CurrentPage = gridRevisar;
        }

        #endregion
    }
}
