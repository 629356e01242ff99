/*
 * Builds the punch options screen. It is a form-style table whose sections come from the bound
 * Options.Groups, with a restart toolbar button bound to ResetCommand on MarcajesOpcionesPageVM.
 * Only the two linear text cell types are registered with the items-source behaviour.
 */
using FenveRix.Behaviors;
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using System;
using System.Collections.Generic;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views.Marcajes
{
    public class MarcajesOpcionesPage : BaseContentPage
    {
        public MarcajesOpcionesPage() : base()
        {
            var restart = new ToolbarItem()
            {
                Icon = "ic_toolbar_restart.png",
                Text = Device.RuntimePlatform == "UWP" ? string.Empty : null
            };
            restart.SetBinding(MenuItem.CommandProperty, nameof(ViewModels.Marcajes.MarcajesOpcionesPageVM.ResetCommand));
            ToolbarItems.Add(restart);

            var mainTable = GetMainView();

            Content = mainTable;
        }

        private SMTableView GetMainView()
        {
            var tableViewBehavior = new TableViewItemsSourceBehavior();
            // The path is a plain string, so renaming the view model's Options or Groups member
            // breaks this binding without a compile-time error.
            tableViewBehavior.SetBinding(TableViewItemsSourceBehavior.ItemsSourceProperty, "Options.Groups", BindingMode.Default);
            tableViewBehavior.ItemTemplateDictionary = new Dictionary<Type, DataTemplate>();
            // Only the text cells are mapped here, unlike the manual form, which also registers
            // time and date picker cells.
            tableViewBehavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCell), new DataTemplate(typeof(SMLinearTextCell)));
            tableViewBehavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCellAndImage), new DataTemplate(typeof(SMLinearTextCellAndImage)));

            var tableView = new SMTableView
            {
                Intent = TableIntent.Form,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Behaviors = { tableViewBehavior }
            };

            return tableView;

        }
    }
}
