/*
 * A list cell for validation entries that greys three labels, shows a pending-deletion
 * abbreviation and builds approve and deny menu items once, in the constructor. Whenever the
 * binding context changes, those items become context actions only if the bound
 * ValidationCellModel is pending validation and the cell has no actions yet. On Android a tap
 * recognizer bound to SelectedItemCommand is also added to the grid.
 */
using Autofac;
using FenveRix.Extensions;
using System.Linq;
using TempoMobile.Models.Anotaciones;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Views.Anotaciones
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidationsCell : ViewCell
    {
        MenuItem approvalItem;
        MenuItem denialItem;

        public ValidationsCell()
        {
            InitializeComponent();

            conceptoLabel.TextColor = ColorExtensions.TextColorGrayDarker();
            fechaAnnotationlabel.TextColor = ColorExtensions.TextColorGrayDarker();
            fechaSolicitud.TextColor = ColorExtensions.TextColorGrayDarker();

            pendienteEliminadoLabel.Text = TempoMobile.Core.TMSettings.Textos.PENDIENTE_ELIMINADO_ABREV;

            approvalItem = new MenuItem
                {
                    Text = TempoMobile.Core.TMSettings.Textos.APROBAR,
                    IsDestructive = false,
                };
                        
            // Binding "." passes the row's own model as the command parameter.
            approvalItem.SetBinding(MenuItem.CommandProperty, new Binding("OnApprovalCommand"));
            approvalItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

            denialItem = new MenuItem
                { 
                    Text = TempoMobile.Core.TMSettings.Textos.DENEGAR,
                    IsDestructive = true,
                };
            
            denialItem.SetBinding(MenuItem.CommandProperty, new Binding("OnDenialCommand"));
            denialItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.SetContextActions();
        }

        private void SetContextActions()
        {
            // A null or differently typed binding context leaves the context actions as they are.
            if (!(this.BindingContext is ValidationCellModel item))
                return;

            // The Any check stops a reused cell from adding the same two items, and the Android
            // recognizer, a second time.
            if (!item.PendienteValidar || this.ContextActions.Any())
                return;
            
            this.ContextActions.Add(approvalItem);
            this.ContextActions.Add(denialItem);

            if (Device.RuntimePlatform == Device.Android)
            {
                var longPressGestureRecognizer = new TapGestureRecognizer();
                longPressGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "SelectedItemCommand");
                longPressGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                this.grid.GestureRecognizers.Add(longPressGestureRecognizer);
            }
        }
    }
}
