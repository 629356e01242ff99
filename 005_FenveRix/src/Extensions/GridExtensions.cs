/*
 * Wraps Grid.Children.Add for fluent placement; in the four-int overload right and bottom are
 * exclusive ends, so 0, 2, 0, 1 spans two columns in row 0.
 */
using Xamarin.Forms;

namespace FenveRix.Extensions
{
    public static class GridExtensions
    {
        public static Grid AddChildren(this Grid grid, View view, int left, int top)
        {
            grid.Children.Add(view, left, top);
            return grid;
        }

        public static Grid AddChildren(this Grid grid, View view, int left, int right, int top, int bottom)
        {
            grid.Children.Add(view, left, right, top, bottom);
            return grid;
        }
    }
}
