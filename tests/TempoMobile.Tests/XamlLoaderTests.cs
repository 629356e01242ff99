/*
 * Builds a real project control from its XAML and checks the generated tree and the x:Name lookup.
 * Setting its bindable properties must update the label and repaint the canvas.
 */
using FenveRix.Controls;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace TempoMobile.Tests
{
    // The XAML generator (InitializeComponent, x:Name fields) and the run-time loader on a real .xaml of the project.
    public class XamlLoaderTests
    {
        [Fact]
        public void CircleView_BuildsItsXamlTree_AndTheCodeBehindReachesItsNamedElements()
        {
            var view = new CircleView();

            var grid = Assert.IsType<Grid>(view.Content);
            var canvas = Assert.IsType<SKCanvasView>(grid.Children[0]);
            var label = Assert.IsType<Label>(grid.Children[1]);
            Assert.Equal(LayoutOptions.Center, label.HorizontalOptions);
            Assert.Same(label, view.FindByName<Label>("lbl"));

            var painted = 0;
            canvas.PaintSurface += (sender, e) => painted++;
            view.Text = "3";
            view.IndicatorColor = Color.Red;

            Assert.Equal("3", label.Text);
            Assert.Equal(Color.Red, label.TextColor);
            // Painted is counted only after subscribing, and two property changes followed, giving
            // two paints.
            Assert.Equal(2, painted);
        }
    }
}
