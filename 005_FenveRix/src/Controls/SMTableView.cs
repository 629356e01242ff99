/*
 * A TableView subclass with no members of its own, so it behaves as TableView.
 */
using Xamarin.Forms;

namespace FenveRix.Controls
{
    public class SMTableView : TableView
    {
    }
}
