/*
 * Sets up tableRequest, declared in XAML, to take its rows from the binding context's
 * Options.Groups through a TableViewItemsSourceBehavior whose template dictionary maps six cell
 * types to DataTemplates.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using FenveRix.Controls;
using FenveRix.Views;

using TempoMobile.Controls;
using TempoMobile.Views.Cells;
using FenveRix.Behaviors;

namespace TempoMobile.Views.Anotaciones
{
	public partial class RequestAnnotationPage : BaseContentPage
	{
        #region [ Constructors ]

        public RequestAnnotationPage()
        {
			InitializeComponent();

            var siteColumnDataSource = new TableViewItemsSourceBehavior();
            siteColumnDataSource.SetBinding(TableViewItemsSourceBehavior.ItemsSourceProperty, "Options.Groups");
			// Each key is a cell type paired with a DataTemplate that creates that same type.
			siteColumnDataSource.ItemTemplateDictionary = new Dictionary<Type, DataTemplate>();
			siteColumnDataSource.ItemTemplateDictionary.Add(typeof(SMLinearTextCell), new DataTemplate(typeof(SMLinearTextCell)));
			siteColumnDataSource.ItemTemplateDictionary.Add(typeof(SMNullableDatePickerCell), new DataTemplate(typeof(SMNullableDatePickerCell)));
            siteColumnDataSource.ItemTemplateDictionary.Add(typeof(SMNullableDatePickerWithButtonClearCell), new DataTemplate(typeof(SMNullableDatePickerWithButtonClearCell)));
            siteColumnDataSource.ItemTemplateDictionary.Add(typeof(SMNullableTimePickerCell), new DataTemplate(typeof(SMNullableTimePickerCell)));
            siteColumnDataSource.ItemTemplateDictionary.Add(typeof(SMLinearTextAndSwitchCell), new DataTemplate(typeof(SMLinearTextAndSwitchCell)));
            siteColumnDataSource.ItemTemplateDictionary.Add(typeof(SMLinearTextCellAndImage), new DataTemplate(typeof(SMLinearTextCellAndImage)));
            // Attached last, after the binding and every template entry are set, and only after
            // InitializeComponent has created tableRequest.
            tableRequest.Behaviors.Add(siteColumnDataSource);
        }

        #endregion 
	}
}
