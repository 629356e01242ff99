/*
 * Tracks portrait or landscape from each size allocation and runs the OnOrientantionChanged hook
 * only on an actual switch.
 */
using FenveRix.Enumerations;
using Xamarin.Forms;

namespace FenveRix.Views
{
    /// <summary>
    /// Página base: conoce su orientación y avisa con OnOrientantionChanged cuando cambia.
    /// </summary>
    public class BaseContentPage : ContentPage, IPage
    {
        /// <summary>
        /// Starts as Portrait, so only a first allocation in landscape, say 800 by 400, raises the
        /// hook; equal sides count as portrait.
        /// </summary>
        public Orientation Orientation { get; private set; }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var orientation = width > height ? Orientation.Landscape : Orientation.Portrait;
            if (orientation != Orientation)
            {
                Orientation = orientation;
                OnOrientantionChanged();
            }
        }

        protected virtual void OnOrientantionChanged()
        {
        }
    }
}
