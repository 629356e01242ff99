/*
 * Extends BaseSMUltimoMarcajeCell with an incident row and, when the task setting is on, a task
 * row, each a two-column grid of a main and a secondary label. Each label gets its text both from
 * a binding on the inherited BindingContext and from a bindable property whose change callback
 * writes the label directly. The cell's height depends on how many rows are added.
 */
using FenveRix.Extensions;
using TempoMobile.Core;
using Xamarin.Forms;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Views.Cells
{
    public class SMUltimoMarcajePersonaCell : BaseSMUltimoMarcajeCell
    {
        #region Controls

        /// <summary>
        /// Created in AddAdditionalFields; the property-changed callbacks below write into these
        /// fields, so they must exist before any of the four properties changes.
        /// </summary>
        Label _incidenciaMainLabel, _incidenciaSecondaryLabel, _tareaMainLabel, _tareaSecondaryLabel;

        #endregion

        #region Bindable Properties

        /// <summary>
        /// The default is an empty string and the mode OneWay; the other three properties repeat
        /// this pattern with their own callbacks.
        /// </summary>
        public static readonly BindableProperty IncidenciaMainLabelProperty = BindableProperty.Create<SMUltimoMarcajePersonaCell, string>(bp => bp.IncidenciaMainLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnIncidenciaMainLabelChanged);

        public string IncidenciaMainLabel
        {
            get { return (string)GetValue(IncidenciaMainLabelProperty); }
            set { SetValue(IncidenciaMainLabelProperty, value); }
        }

        public static readonly BindableProperty IncidenciaSecondaryLabelProperty = BindableProperty.Create<SMUltimoMarcajePersonaCell, string>(bp => bp.IncidenciaSecondaryLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnIncidenciaSecondaryLabelChanged);

        public string IncidenciaSecondaryLabel
        {
            get { return (string)GetValue(IncidenciaSecondaryLabelProperty); }
            set { SetValue(IncidenciaSecondaryLabelProperty, value); }
        }

        public static readonly BindableProperty TareaMainLabelProperty = BindableProperty.Create<SMUltimoMarcajePersonaCell, string>(bp => bp.TareaMainLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnTareaMainLabelChanged);

        public string TareaMainLabel
        {
            get { return (string)GetValue(TareaMainLabelProperty); }
            set { SetValue(TareaMainLabelProperty, value); }
        }

        public static readonly BindableProperty TareaSecondaryLabelProperty = BindableProperty.Create<SMUltimoMarcajePersonaCell, string>(bp => bp.TareaSecondaryLabel, string.Empty, BindingMode.OneWay, propertyChanged: OnTareaSecondaryLabelChanged);

        public string TareaSecondaryLabel
        {
            get { return (string)GetValue(TareaSecondaryLabelProperty); }
            set { SetValue(TareaSecondaryLabelProperty, value); }
        }

        #endregion

        /// <summary>
        /// Fills the stack supplied by the base, taking label styles from its GetLabelMain and
        /// GetSecondaryLabel and each row from GetGridRow.
        /// </summary>
        protected override void AddAdditionalFields(StackLayout stack)
        {
            _incidenciaMainLabel = GetLabelMain();
            // The path names a property of the inherited BindingContext, not of this cell, so the
            // bound item must expose IncidenciaMainLabel.
            _incidenciaMainLabel.SetBinding(Label.TextProperty, nameof(IncidenciaMainLabel));

            _incidenciaSecondaryLabel = GetSecondaryLabel();
            _incidenciaSecondaryLabel.SetBinding(Label.TextProperty, nameof(IncidenciaSecondaryLabel));

            // The task labels are created and bound in every case, even when the task row is never
            // added to the stack.
            _tareaMainLabel = GetLabelMain();
            _tareaMainLabel.SetBinding(Label.TextProperty, nameof(TareaMainLabel));

            _tareaSecondaryLabel = GetSecondaryLabel();
            _tareaSecondaryLabel.SetBinding(Label.TextProperty, nameof(TareaSecondaryLabel));

            var gridIncidencia = GetGridRow();
            gridIncidencia.Margin = new Thickness(30, 1, 35, 1);
            // The main label stays in column 0 by default, and the secondary label moves to column
            // 1.
            Grid.SetColumn(_incidenciaSecondaryLabel, 1);
            gridIncidencia.Children.Add(_incidenciaMainLabel);
            gridIncidencia.Children.Add(_incidenciaSecondaryLabel);
            stack.Children.Add(gridIncidencia);

            // With the setting on, the cell has two rows: the task grid takes the 10-unit bottom
            // margin, and the height becomes three times RenderHeight.
            if (PermisosSettings.MARCAJE_TAREA_OBLIGADA)
            {
                var gridTarea = GetGridRow();
                gridTarea.Margin = new Thickness(30, 1, 35, 10);
                Grid.SetColumn(_tareaSecondaryLabel, 1);
                gridTarea.Children.Add(_tareaMainLabel);
                gridTarea.Children.Add(_tareaSecondaryLabel);
                Height = RenderHeight * 3;
                stack.Children.Add(gridTarea);
            }
            else
            {
                // With a single row, the height is 90 passed through ToPlatformUnits, and the
                // incident grid's bottom margin changes from 1 to 10.
                Height = 90.ToPlatformUnits();
                gridIncidencia.Margin = new Thickness(30, 1, 35, 10);
            }
        }

        /// <summary>
        /// Each callback casts the bindable to this cell type and copies the new value into its
        /// matching label; the old value is ignored.
        /// </summary>
        static void OnIncidenciaMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var control = ((SMUltimoMarcajePersonaCell)bindable);
            control._incidenciaMainLabel.Text = newValue;
        }

        static void OnIncidenciaSecondaryLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var control = ((SMUltimoMarcajePersonaCell)bindable);
            control._incidenciaSecondaryLabel.Text = newValue;
        }

        static void OnTareaMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var control = ((SMUltimoMarcajePersonaCell)bindable);
            control._tareaMainLabel.Text = newValue;
        }

        static void OnTareaSecondaryLabelChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var control = ((SMUltimoMarcajePersonaCell)bindable);
            control._tareaSecondaryLabel.Text = newValue;
        }
    }
}
