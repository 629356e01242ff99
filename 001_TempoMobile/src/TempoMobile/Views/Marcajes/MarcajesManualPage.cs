/*
 * Builds the manual punch form: a table whose sections come from the bound Options.Groups, with a
 * row of in and out buttons below it. A TableViewItemsSourceBehavior builds the cells from a map
 * of cell types to templates; four types are registered here. The buttons bind their text and
 * commands to MarcajesManualVM. The out button's enabled state and colour both follow
 * EnabledSalida, the colour through a style trigger.
 */
using FenveRix.Behaviors;
using FenveRix.Controls;
using FenveRix.Converters;
using FenveRix.Extensions;
using FenveRix.Views;
using System;
using System.Collections.Generic;
using TempoMobile.Styles;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views.Marcajes
{
    public class MarcajesManualPage : BaseContentPage
    {
        public MarcajesManualPage()
        {
            var marcajesButton = GetMarcajesButton();
            var mainView = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    GetFormView(),
                    marcajesButton
                }
            };

            Content = mainView;

            // The binding is set on Content rather than on the page, so the form and the buttons
            // disappear while IsBusy is true. NegateConverter turns a true IsBusy into hidden.
            Content.SetBinding(IsVisibleProperty, "IsBusy", BindingMode.OneWay, new NegateConverter());
        }

        private SMTableView GetFormView()
        {
            var tableViewBehavior = new TableViewItemsSourceBehavior();
            tableViewBehavior.SetBinding(TableViewItemsSourceBehavior.ItemsSourceProperty, "Options.Groups", BindingMode.Default);
            // The form registers time and date picker cells in addition to the two text cells. The
            // options page registers only the text cells.
            tableViewBehavior.ItemTemplateDictionary = new Dictionary<Type, DataTemplate>();
            tableViewBehavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCell), new DataTemplate(typeof(SMLinearTextCell)));
            tableViewBehavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCellAndImage), new DataTemplate(typeof(SMLinearTextCellAndImage)));
            tableViewBehavior.ItemTemplateDictionary.Add(typeof(SMNullableTimePickerCell), new DataTemplate(typeof(SMNullableTimePickerCell)));
            tableViewBehavior.ItemTemplateDictionary.Add(typeof(SMNullableDatePickerCell), new DataTemplate(typeof(SMNullableDatePickerCell)));

            var tableView = new SMTableView
            {
                Intent = TableIntent.Form,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Behaviors = { tableViewBehavior }
            };

            return tableView;
        }

        private StackLayout GetMarcajesButton()
        {
            // The in button gets its colour by direct assignment and has no IsEnabled binding, so
            // it is drawn in InColor.
            var ficharEntrada = new SMButton
            {
                TextColor = Color.White,
                BackgroundButtonColor = Colors.InColor,
                HeightRequest = 45.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = new FileImageSource()
                {
                    File = "entrarfichar.png"
                }
            };
            ficharEntrada.SetBinding(SMButton.TextProperty, nameof(ViewModels.Marcajes.MarcajesManualVM.EntradaText));
            ficharEntrada.SetBinding(SMButton.CommandProperty, nameof(ViewModels.Marcajes.MarcajesManualVM.InCommand));

            // The out colour comes from a style rather than a direct assignment. A locally set
            // BackgroundButtonColor would outrank both the style setter and its trigger, and the
            // grey look would never appear.
            var outButtonTheme = GetStyleOutButton();
            var ficharSalida = new SMButton
            {
                Style = outButtonTheme,
                TextColor = Color.White,
                HeightRequest = 45.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = new FileImageSource()
                {
                    File = "salirfichar.png"
                },
            };
            ficharSalida.SetBinding(SMButton.TextProperty, nameof(ViewModels.Marcajes.MarcajesManualVM.SalidaText));
            ficharSalida.SetBinding(SMButton.CommandProperty, nameof(ViewModels.Marcajes.MarcajesManualVM.OutCommand));
            // This binding and the style trigger both read EnabledSalida, so a disabled out button
            // is also drawn in grey.
            ficharSalida.SetBinding(IsEnabledProperty, nameof(ViewModels.Marcajes.MarcajesManualVM.EnabledSalida));

            // The in button is added with span arguments 0,1 and the out button with 1,2, both on
            // row span 0,1. These match the grid's two equal star columns and its single row.
            var grid = GetEntryInfoGridLayout().AddChildren(ficharEntrada, 0, 1, 0, 1).AddChildren(ficharSalida, 1, 2, 0, 1);
            var stackEntry = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { grid },
            };

            // EndAndExpand keeps the button row at the bottom of the space below the table.
            var containerButtonMarcajes = new StackLayout
            {
                Spacing = 15.ToPlatformUnits(),
                Padding = new Thickness(10, 0),
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { stackEntry },
            };

            return containerButtonMarcajes;
        }

        private Grid GetEntryInfoGridLayout()
        {   
            // The two equal star columns split the width evenly between the buttons, minus the
            // 15-unit gap. The single auto row sizes to the taller button.
            return new Grid
            {
                ColumnSpacing = 15,
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto,
                    },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    }
                },
            };
        }

        private Style GetStyleOutButton()
        {
            // When EnabledSalida is false, the trigger replaces the OutColor setter with
            // Color.Gray lightened by 0.1. When EnabledSalida becomes true again, the style value
            // returns.
            var trigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("EnabledSalida"),
                Value = false,
                Setters = {
                     new Setter {
                            Property = SMButton.BackgroundButtonColorProperty,
                            Value =  Color.Gray.Lighten(0.1)
                    }
                }
            };

            var outButtonTheme = new Style(typeof(StackLayout))
            {
                Setters = {
                     new Setter {
                            Property = SMButton.BackgroundButtonColorProperty,
                            Value = Colors.OutColor
                    }
                },
                Triggers = {
                    trigger
                }
            };

            return outButtonTheme;
        }
    }
}
