/*
 * Builds a message editor screen entirely in code, with every control bound by property name to
 * whatever BindingContext the page receives. The constructor adds a delete toolbar item, then
 * stacks two panels in a RelativeLayout: GetEditorEntryLayout supplies the text editor and
 * character counter, and GetEditorDefaultOptionsLayout supplies a list of preset options under a
 * header from HeaderList. The "Editable" property controls the delete item, the counter and
 * whether the editor accepts input. "HasDefaultOptions" shows or hides the options panel.
 */
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Styles;
using TempoMobile.ViewModels;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class EditorPage : BaseContentPage
    {
        public EditorPage()
        {
            // On UWP the item's text is set to an empty string. On other platforms it keeps the
            // default value, so only the icon is given.
            var toolbarActionDelete = new HideableToolbarItem
            {
                Icon = "ic_toolbar_delete.png",
                Text = Device.RuntimePlatform != Device.UWP ? default : string.Empty
            };
            // Making the page the item's parent lets it inherit the page's BindingContext, which
            // the two bindings below resolve against.
            toolbarActionDelete.Parent = this;
            // ResetCommand runs when the item is tapped, and the item is visible only while
            // Editable is true.
            toolbarActionDelete.SetBinding(MenuItem.CommandProperty, "ResetCommand");
            toolbarActionDelete.SetBinding(HideableToolbarItem.IsVisibleProperty, "Editable");
            ToolbarItems.Add(toolbarActionDelete);

            var mainlayout_one = GetEditorEntryLayout();

            var mainlayout_two = GetEditorDefaultOptionsLayout();
            // Hiding this panel does not enlarge the editor, because each child's constraints use
            // only the parent's size.
            mainlayout_two.SetBinding(IsVisibleProperty, "HasDefaultOptions");

            var principalLayout = new RelativeLayout() { VerticalOptions = LayoutOptions.FillAndExpand};

            // The editor gets the top half at full width. With a parent 800 high, it spans y 0 to
            // 400.
            principalLayout.Children.Add(mainlayout_one, Constraint.RelativeToParent((parent) => { return 0; }),
                                                         Constraint.RelativeToParent((parent) => { return 0; }),
                                                         Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                                         Constraint.RelativeToParent((parent) => { return parent.Height * 0.5; }));

            // The options panel starts at half the parent's height and is also half as tall. With
            // a parent 800 high, it spans y 400 to 800.
            principalLayout.Children.Add(mainlayout_two, Constraint.RelativeToParent((parent) => { return 0; }),
                                                         Constraint.RelativeToParent((parent) => { return parent.Height * 0.5; }),
                                                         Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                                         Constraint.RelativeToParent((parent) => { return parent.Height * 0.5; }));

            var main = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand };
            main.Children.Add(principalLayout);
            Content = main;
        }

        /// <summary>
        /// Stacks a right-aligned counter above an editor that fills the remaining height. Padding
        /// follows the platform's small label font size.
        /// </summary>
        StackLayout GetEditorEntryLayout()
        {
            //Main Layout
            var mainLayout = new StackLayout
            {
                Padding = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            //CharactersCounter Label

            var counterLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Gray.Darker(),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = "140"
            };

            // The view model supplies both the counter's text and its color, and the counter is
            // hidden while editing is not allowed.
            counterLabel.SetBinding(Label.TextProperty, "CharactersCounter");
            counterLabel.SetBinding(Label.TextColorProperty, "CharactersCounterColor");
            counterLabel.SetBinding(IsVisibleProperty, "Editable");

            //Message text Editor

            var messageLabel = new PlaceholderEditor
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                BackgroundColor = Color.Transparent,
                TextColor = ColorExtensions.TextColor(),
               PlaceholderTextColor = ColorExtensions.PlaceHolderTextLogin
            };

            // Text is two-way, so typing updates the view model and changes from the view model
            // show in the editor.
            messageLabel.SetBinding(Editor.TextProperty, "Text", BindingMode.TwoWay);
            messageLabel.SetBinding(PlaceholderEditor.PlaceholderProperty, "Placeholder");

            // The editor stays visible but rejects input when Editable is false.
            messageLabel.SetBinding(IsEnabledProperty, "Editable");

            mainLayout.Children.Add(counterLabel);
            mainLayout.Children.Add(messageLabel);

            return mainLayout;
        }

        /// <summary>
        /// Returns a header plus a list of StateUserCell rows bound to DefaultOptions.
        /// </summary>
        View GetEditorDefaultOptionsLayout()
        {
            //Tamplate
            var itemTemplate = new DataTemplate(typeof(Cells.StateUserCell));

            //Headerlist
            var defaultOptionHeaderLabel = HeaderList();

           
            var defaultOptionList = new ListView
            {
                RowHeight = 35.ToPlatformUnits(),
                ItemTemplate = itemTemplate,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.Default,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = (Application.Current.RequestedTheme == OSAppTheme.Light
                                    || Application.Current.RequestedTheme == OSAppTheme.Unspecified)
                                ? Color.Default : Colors.White

            };

            defaultOptionList.SetBinding(ItemsView.ItemsSourceProperty, "DefaultOptions");

            // A tap passes the item to DefaultOptionSelected through the two-way binding. The
            // handler below then clears the selection, so the same row can be tapped again.
            defaultOptionList.SetBinding(ListView.SelectedItemProperty, "DefaultOptionSelected", BindingMode.TwoWay);
            defaultOptionList.ItemSelected += (sender, e) =>
            {
                // Clearing the selection raises ItemSelected again with a null item. Returning
                // here ends that second call.
                if (e.SelectedItem == null)
                {
                    return;
                }
                ((ListView)sender).SelectedItem = null;
            };

            var mainlayout_two = new StackLayout { Padding = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            mainlayout_two.Children.Add(defaultOptionHeaderLabel);
            mainlayout_two.Children.Add(defaultOptionList);

            return mainlayout_two;
        }

        /// <summary>
        /// Builds a horizontal bar in the main color whose bold label shows
        /// DefaultOptionsHeaderName. It has 20 units of horizontal padding and 5 of vertical
        /// padding.
        /// </summary>
        StackLayout HeaderList()
        {
            //Label
            var defaultOptionHeaderNameLabel = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = ColorExtensions.TextColor()
            };

            defaultOptionHeaderNameLabel.SetBinding(Label.TextProperty, "DefaultOptionsHeaderName");

            var headerContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Colors.GetMainColor(),
                Padding = new Thickness(20, 5),
                Orientation = StackOrientation.Horizontal
            };

            headerContainer.Children.Add(defaultOptionHeaderNameLabel);

            return headerContainer;
        }
    }    
}
