/*
 * A Grid whose AddChildren only appends the given view to Children.
 */
using Xamarin.Forms;

namespace FenveRix.Controls
{
    public class SquareLayout : Grid
    {
        public void AddChildren(View view)
        {
            Children.Add(view);
        }
    }
}
