/*
 * Builds the annotation detail page and wires its table rows, a save toolbar item and an
 * approve/deny strip to view-model properties by name, so everything resolves against the page's
 * BindingContext. The constructor runs after InitializeComponent, which creates the named elements
 * it configures, then appends the strip built by GetValidationStack to the end of stackContainer.
 */
using System;
using System.Collections.Generic;
using FenveRix.Behaviors;
using FenveRix.Controls;
using FenveRix.Extensions;
using TempoMobile.Core;
using TempoMobile.Styles;
using TempoMobile.Views.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Views.Anotaciones
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnotationDetailPage : FenveRix.Views.BaseContentPage
    {
        public AnnotationDetailPage()
        {
            // Must stay first: tableDetail, deleteButton and stackContainer are only usable after
            // the XAML has been loaded.
            this.InitializeComponent();

            TableViewItemsSourceBehavior behavior = new TableViewItemsSourceBehavior();

            Binding binding = new Binding();
            // The path is resolved against the page's BindingContext, so the table's groups come
            // from its Options.Groups property.
            binding.Path = "Options.Groups";

            behavior.SetBinding(TableViewItemsSourceBehavior.ItemsSourceProperty, binding);

            // Maps each cell type to the template that renders it; Dictionary.Add throws if the
            // same type is added twice.
            behavior.ItemTemplateDictionary = new Dictionary<Type, DataTemplate>();
            behavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCell), new DataTemplate(typeof(SMLinearTextCell)));
            behavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCellAndImage), new DataTemplate(typeof(SMLinearTextCellAndImage)));
            behavior.ItemTemplateDictionary.Add(typeof(AnnotationHistoryCell), new DataTemplate(typeof(AnnotationHistoryCell)));

            tableDetail.Behaviors.Add(behavior);
            deleteButton.HeightRequest = 45.ToPlatformUnits();

            // The save item's label, command and visibility all bind to the BindingContext.
            var toolbarItemSave = new HideableToolbarItem();
            toolbarItemSave.SetBinding(MenuItem.TextProperty, "SaveLabel");
            toolbarItemSave.Parent = this;
            // Only UWP gets an icon file; on every other platform Icon is left null.
            toolbarItemSave.Icon = Device.RuntimePlatform == Device.UWP ? "ic_toolbar_save.png" : null;
            toolbarItemSave.SetBinding(MenuItem.CommandProperty, "SaveCommand");
            // Hides the save action whenever CanModifyDocument is false.
            toolbarItemSave.SetBinding(HideableToolbarItem.IsVisibleProperty, "CanModifyDocument");

            this.ToolbarItems.Add(toolbarItemSave);

            // Added after the XAML children, so the approve/deny strip appears last in
            // stackContainer.
            View verifiction = GetValidationStack();
            stackContainer.Children.Add(verifiction);
        }

        /// <summary>
        /// Creates a one-row, two-column strip with a tappable approve cell on the left and a deny
        /// cell on the right, each firing a bound command.
        /// </summary>
        private View GetValidationStack()
        {
            // Two star columns of weight 1 split the width evenly; the single Auto row takes the
            // height of the taller button.
            var mainGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Colors.iOSGrayColor };
            mainGrid.ColumnDefinitions = new ColumnDefinitionCollection
                                        {
                                            new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star)},
                                            new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star)},
                                        };
            mainGrid.RowDefinitions = new RowDefinitionCollection
                                        {
                                            new RowDefinition{ Height = new GridLength(1,GridUnitType.Auto) }
                                        };

            var button1 = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Colors.iOSGrayColor, Orientation = StackOrientation.Horizontal, Padding = 10 };
            // The resource name is "tick" for a Light or Unspecified theme and "tick_dark"
            // otherwise; the theme is read once when the page is built.
            button1.Children.Add(new Image { Source = ImageSource.FromResource("tick" + (Application.Current.RequestedTheme == OSAppTheme.Unspecified || Application.Current.RequestedTheme == OSAppTheme.Light ? "" : "_dark")), VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 20, WidthRequest = 20 });
            button1.Children.Add(new Label { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, TextColor = Colors.InColor, Text = TMSettings.Textos.APROBAR });
            var approvalTap = new TapGestureRecognizer();
            approvalTap.SetBinding(TapGestureRecognizer.CommandProperty, "ApprovalCommand");
            // Binding(".") passes the BindingContext itself as the command parameter.
            approvalTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            button1.GestureRecognizers.Add(approvalTap);

            var button2 = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, BackgroundColor = Colors.iOSGrayColor, Padding = 10 };
            // Same theme rule as the approve icon: "denied" or "denied_dark".
            button2.Children.Add(new Image { Source = ImageSource.FromResource("denied" + (Application.Current.RequestedTheme == OSAppTheme.Unspecified || Application.Current.RequestedTheme == OSAppTheme.Light ? "" : "_dark")), VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 20, WidthRequest = 20 });
            button2.Children.Add(new Label { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, TextColor = Colors.OutColor, Text = TMSettings.Textos.DENEGAR });
            var denialTap = new TapGestureRecognizer();
            denialTap.SetBinding(TapGestureRecognizer.CommandProperty, "DenialCommand");
            denialTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            button2.GestureRecognizers.Add(denialTap);

            // Arguments are left, right, top, bottom: approve spans column 0 and deny column 1,
            // both in row 0.
            mainGrid.Children.Add(button1, 0, 1, 0, 1);
            mainGrid.Children.Add(button2, 1, 2, 0, 1);

            // The whole strip is shown only while IsValidation is true.
            mainGrid.SetBinding(IsVisibleProperty, new Binding("IsValidation"));

            return mainGrid;
        }
    }
}
