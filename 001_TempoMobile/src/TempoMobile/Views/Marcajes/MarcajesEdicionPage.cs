/*
 * Builds the screen for editing one Marcaje: a coloured header showing its hour, a pending marker,
 * an optional location row and a detail banner, with a form table below it. The constructor adds
 * the save toolbar item first and then assigns Content. Every value comes from bindings on the
 * page's BindingContext, so nothing is shown until that context is set. The whole content is
 * hidden while IsBusy is true. The location row and each view inside it share one tap recognizer
 * bound to ShowMapCommand.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FenveRix.Behaviors;
using FenveRix.Controls;
using FenveRix.Converters;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Controls;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views.Marcajes
{
    public class MarcajesEdicionPage : BaseContentPage
    {
        /// <summary>
        /// Derived pages override this to bind the banner label to another detail path. It is read
        /// while the base constructor builds the view, so an override must not rely on fields set
        /// in a derived constructor body.
        /// </summary>
        protected virtual string DetalleMarcajePropertyName => "Marcaje.Detalle";

        public MarcajesEdicionPage()
        {
            SetToolbarItems();
            Content = ConfigureView();
        }

        protected virtual StackLayout ConfigureView()
        {
            var layout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    GetHourDateAndPositionLayout(),
                    GetFormView()
                }
            };

            // NegateConverter inverts IsBusy, so the layout is visible only while the page is not
            // busy.
            layout.Bind(IsVisibleProperty, "IsBusy", converter: new NegateConverter());

            return layout;
        }

        protected virtual void SetToolbarItems()
        {
            var saveToolbarItem = new ToolbarItem();
            saveToolbarItem.Bind(MenuItem.TextProperty, "SaveLabel");
            // Only UWP gets an icon. On every other platform Icon is null and the bound SaveLabel
            // text is the item's only label.
            var saveImage = Device.RuntimePlatform == "UWP" ? "ic_toolbar_save.png" : null;
            saveToolbarItem.Icon = saveImage;
            saveToolbarItem.Bind(MenuItem.CommandProperty, "SaveCommand");
            ToolbarItems.Add(saveToolbarItem);
        }

        private View GetHourDateAndPositionLayout()
        {
            var pendenteLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Text = "?", TextColor = Color.Blue };
            // Shows a blue question mark on the right of the header only while
            // Marcaje.EstaPendiente is true.
            var pendienteLayout = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Fill, Padding = new Thickness(5, 2), Children = { pendenteLabel } }.Bind(IsVisibleProperty, "Marcaje.EstaPendiente");

            var hourLabel = new SMHoursLabel { FontSize = 50, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand }.Bind(Label.TextProperty, "Marcaje.Hour").Bind(Label.TextColorProperty, "Marcaje.SentidoPasoColor");

            var messageLabel = new Label { FontSize = 14, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center }.Bind(Label.TextProperty, DetalleMarcajePropertyName);

            var backgorundDetailLayout = new StackLayout { Padding = 10, Children = { messageLabel } }.Bind(VisualElement.BackgroundColorProperty, "Marcaje.SentidoPasoColor");

            // Children stack top to bottom: pending marker, hour, location row, banner. The header
            // is fixed at 200 units and takes SentidoPasoColorDetalle, while the banner inside it
            // uses SentidoPasoColor.
            var hourAndDateLayout = new StackLayout { HeightRequest = 200, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Children = { pendienteLayout, hourLabel, GetPositionLayout(), backgorundDetailLayout } }.Bind(VisualElement.BackgroundColorProperty, "Marcaje.SentidoPasoColorDetalle");

            return hourAndDateLayout;
        }

        private StackLayout GetPositionLayout()
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.Bind(Label.TextProperty, "LocationMessage");
            
            var image = new Image
            {
                Source = ImageSource.FromResource(@"location_black"),
                WidthRequest = 30.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit
            };

            var content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(10, 5),
                Children =
                {
                    image,
                    label
                }
            };

            // Shown only when IsMarcajeGeo is true, using the same background as the surrounding
            // header.
            var hourAndDateLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { content }
            }.Bind(VisualElement.BackgroundColorProperty, "Marcaje.SentidoPasoColorDetalle")
            .Bind(IsVisibleProperty, "IsMarcajeGeo");

            // A single recognizer is attached to the layout and, recursively, to every view inside
            // it, so a tap on the image or label also runs ShowMapCommand.
            var Tap = new TapGestureRecognizer();
            Tap.Bind(TapGestureRecognizer.CommandProperty, "ShowMapCommand");
            AddGesture(hourAndDateLayout, Tap);

            return hourAndDateLayout;
        }

        private SMTableView GetFormView()
        {
            // The behavior builds the table's sections from Options.Groups and picks each item's
            // template by the item's runtime type. Each of the three cell types listed maps to a
            // template of that same type.
            var behavior = new TableViewItemsSourceBehavior();
            behavior.Bind(TableViewItemsSourceBehavior.ItemsSourceProperty, "Options.Groups");
            behavior.ItemTemplateDictionary = new Dictionary<Type, DataTemplate>();
            behavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCell), new DataTemplate(typeof(SMLinearTextCell)));
            behavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCellAndImage), new DataTemplate(typeof(SMLinearTextCellAndImage)));
            behavior.ItemTemplateDictionary.Add(typeof(Anotaciones.AnnotationHistoryCell), new DataTemplate(typeof(Anotaciones.AnnotationHistoryCell)));

            var tableView = new SMTableView()
            {
                Intent = TableIntent.Form,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Behaviors =
            {
                behavior
            }
            };

            return tableView;
        }

        private void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);
            // Recursion stops at views that are not Layout<View>. For the location row this adds
            // the recognizer to four views: the outer StackLayout, the inner horizontal
            // StackLayout, the image and the label.
            if (!(view is Layout<View> subView))
            {
                return;
            }

            foreach (var gestureView in subView.Children)
            {
                AddGesture(gestureView, gesture);
            }
        }
    }
}
