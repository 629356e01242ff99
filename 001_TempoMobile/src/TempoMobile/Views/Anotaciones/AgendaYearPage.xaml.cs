/*
 * Builds the year agenda page and adds an icon-only add-annotation toolbar button when either
 * annotation-request permission setting is on.
 */
using FenveRix.Controls;
using static TempoMobile.Core.TMSettings;
using TempoMobile.ViewModels.Anotaciones;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TempoMobile.Core.Extensions;
using FenveRix.Views;
using TempoMobile.Calendar;

namespace TempoMobile.Views.Anotaciones
{
    public partial class AgendaYearPage : BaseContentPage
    {
        public AgendaYearPage()
        {
            InitializeComponent();
            
            // The settings are read once, during construction, so later permission changes only
            // take effect on a newly created page.
            if (PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
            {
                var newAnnotation = new ToolbarItem();
                newAnnotation.Priority = 1;
                newAnnotation.Order = ToolbarItemOrder.Primary;
                newAnnotation.Icon = "ic_toolbar_add.png";
                newAnnotation.Text = null;
                if (Device.RuntimePlatform == Device.UWP)
                {
                    newAnnotation.Text = string.Empty;
                }
                // NewAnnotationCommand resolves against the page's BindingContext.
                newAnnotation.SetBinding(MenuItem.CommandProperty, nameof(AgendaYearPageVM.NewAnnotationCommand));

                ToolbarItems.Add(newAnnotation);
            }
        }
    }
}
