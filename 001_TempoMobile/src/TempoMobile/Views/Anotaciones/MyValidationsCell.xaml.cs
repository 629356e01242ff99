/*
 * Shows a validation entry in a Xamarin.Forms list cell and offers a destructive delete context
 * action while the bound ValidationCellModel allows deleting. On binding, the cell listens to the
 * model's PropertyChanged and adds the action if needed. Later CanDelete changes then add the
 * action or clear the context actions.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FenveRix.Extensions;
using TempoMobile.Core;
using TempoMobile.Models.Anotaciones;
using Xamarin.Forms;


namespace TempoMobile.Views.Anotaciones
{
    public partial class MyValidationsCell : ViewCell
    {
        public MyValidationsCell()
        {
            InitializeComponent();

            fechaAnnotationlabel.TextColor = ColorExtensions.TextColorGrayDarker();
            fechaSolicitudLabel.TextColor = ColorExtensions.TextColorGrayDarker();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is ValidationCellModel bc)
            {
                // Removing the handler before adding it means a model bound to this cell again
                // gets only one subscription.
                bc.PropertyChanged -= Bc_PropertyChanged;
                bc.PropertyChanged += Bc_PropertyChanged;
            }

            // The Any check keeps a reused cell from stacking a second delete item when it is
            // bound again.
            if (BindingContext is ValidationCellModel bc2 && bc2.CanDelete && !ContextActions.Any())
            {
                var deleteAction = new MenuItem()
                {
                    Text = TMSettings.Textos.ELIMINAR,
                    IsDestructive = true,
                };

                // Because the command binds by property name, it follows DeleteCommand of
                // whichever model is the current BindingContext.
                deleteAction.SetBinding(MenuItem.CommandProperty, nameof(ValidationCellModel.DeleteCommand));
                ContextActions.Add(deleteAction);
            }

        }

        void Bc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(ValidationCellModel.CanDelete)))
            {
                var bc = BindingContext as ValidationCellModel;
                // A null or non-ValidationCellModel context compares as not true, so it takes the
                // else branch.
                if (bc?.CanDelete == true)
                {
                    var deleteAction = new MenuItem()
                    {
                        Text = TMSettings.Textos.ELIMINAR,
                        IsDestructive = true,
                    };

                    deleteAction.SetBinding(MenuItem.CommandProperty, nameof(ValidationCellModel.DeleteCommand));
                    ContextActions.Add(deleteAction);
                }
                else
                {
                    if (ContextActions.Count > 0)
                    {
                        // Clear removes every context action, not just the delete item.
                        ContextActions.Clear();
                    }
                }
            }
        }
    }
}
