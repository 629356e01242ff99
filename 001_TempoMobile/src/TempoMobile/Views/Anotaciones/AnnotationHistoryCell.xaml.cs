/*
 * Styles the labels of an annotation history cell and sizes the cell by whether its bound item has
 * a comment.
 */
using FenveRix.Extensions;
using TempoMobile.Models.Anotaciones;
using Xamarin.Forms;

namespace TempoMobile.Views.Anotaciones
{
	public partial class AnnotationHistoryCell : ViewCell
	{
		public AnnotationHistoryCell()
		{
			InitializeComponent();

			// The colors are set after InitializeComponent, because the named labels exist only
			// once the XAML has loaded.
			name.TextColor = ColorExtensions.TextColor().Lighten(0.2);
			date.TextColor = ColorExtensions.TextColorGrayDarker();
			comment.TextColor = ColorExtensions.TextColorGrayLigther().Lighten(.1);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is AnnotationHistoryCellModel item)
            {
                // A null or empty comment gives a 70-high cell, with the third grid row removed
                // and the comment label hidden.
                if (string.IsNullOrEmpty(item.Comment))
                {
                    Height = 70;
                    grid.RowDefinitions.RemoveAt(2);
                    comment.IsVisible = false;
                }
                else
                {
                    Height = 150;
                }
            }
        }
    }
}
