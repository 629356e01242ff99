using Xamarin.Forms;

using TempoMobile.ViewModels.PersonasPresentes;
using FenveRix.Behaviors;
using System.Collections.Generic;
using TempoMobile.Views.Cells;
using FenveRix.Controls;
using FenveRix.Extensions;
using ImageCircle.Forms.Plugin.Abstractions;
using TempoMobile.Styles;



#if NETSTANDARD
using Device = TempoMobile.Core.Dependency.Device;
#endif

namespace TempoMobile.Views.PersonasPresentes
{
    public class PersonaPresentePage : ContentPage
    {
        public PersonaPresentePage()
		{
            var headerLayout = GetHeaderLayout();
            var lastEntryLayout = GetLastEntryInfoLayout();
            var infoLayout = GetInfoTableLayout();

            var layout = new StackLayout { Spacing = 0, BackgroundColor = ColorExtensions.BackGroundColor() };

            layout.Children.Add(headerLayout);
            layout.Children.Add(lastEntryLayout);
            layout.Children.Add(infoLayout);

            Content = layout;
		}

        private StackLayout GetHeaderLayout()
        {
            var image = new CircleImage
            {
                BorderThickness = 2f,
                HeightRequest = 100,
                WidthRequest = 100,                
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,                
                Source = ImageSource.FromResource("user_image"),
                BorderColor = Colors.UndefinedColor
            };

            image.SetBinding(Image.SourceProperty, "PersonaPresente.Image");
            
            var imageLayout = new SquareLayout
            {
                HeightRequest = 100,
                WidthRequest = 100
            };

            imageLayout.AddChildren(image);

            var labelNombre = new Label
            {
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                TextColor = ColorExtensions.TextColor()
            };
            labelNombre.SetBinding(Label.TextProperty, "PersonaPresente.CompleteName");            

            var labelDepartamento = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                TextColor = ColorExtensions.TextColorGrayDarker()
            };
            labelDepartamento.SetBinding(Label.TextProperty, "PersonaPresente.Departamento");

            var horizontalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    imageLayout,
                    new StackLayout
                    {
                        Padding = 5,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            labelNombre,
                            labelDepartamento,
                        }
                    }
                }
            };            

            var layout = new StackLayout
            {
                Padding = 20,
                Spacing = 20,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ColorExtensions.BackGroundColor(),
                Children =
                {
                    horizontalLayout
                }
            };            

            return layout;
        }

        private StackLayout GetLastEntryInfoLayout()
        {
            var labelMarcaje = new Label
            {
                FontSize = 14,
                TextColor = ColorExtensions.TextColor(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            labelMarcaje.SetBinding(Label.TextProperty, "UltimoMarcajeString");

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.UndefinedColor,
                Padding = 10,
                Children =
                {
                    labelMarcaje
                }
            };

            return layout;
        }

        private SMTableView GetInfoTableLayout()
        {
            var tableSourceBehavior = new TableViewItemsSourceBehavior();

            tableSourceBehavior.SetBinding(TableViewItemsSourceBehavior.ItemsSourceProperty, "Options.Groups");
            tableSourceBehavior.ItemTemplateDictionary = new Dictionary<System.Type, DataTemplate>();
            tableSourceBehavior.ItemTemplateDictionary.Add(typeof(SMLinearTextCell), new DataTemplate(typeof(SMLinearTextCell)));
            tableSourceBehavior.ItemTemplateDictionary.Add(typeof(SMIncidenciaCell), new DataTemplate(typeof(SMIncidenciaCell)));
            tableSourceBehavior.ItemTemplateDictionary.Add(typeof(SMUltimoMarcajePersonaCell), new DataTemplate(typeof(SMUltimoMarcajePersonaCell)));
            tableSourceBehavior.ItemTemplateDictionary.Add(typeof(SMUltimoMarcajeVisitaExternoCell), new DataTemplate(typeof(SMUltimoMarcajeVisitaExternoCell)));
            tableSourceBehavior.ItemTemplateDictionary.Add(typeof(SMPersonaContactoCell), new DataTemplate(typeof(SMPersonaContactoCell)));

            var tableView = new SMTableView
            {
                Intent = TableIntent.Form,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,                
                HasUnevenRows = true
            };
            tableView.Behaviors.Add(tableSourceBehavior);            

            return tableView;
        }
    }
}
