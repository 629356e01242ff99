/*
 * Lays out a detail screen for one person as a vertical stack of three parts: a header with
 * avatar, name, department and a tappable comment; a banner bound to UltimoMarcajeString; and a
 * table of grouped options. Each part is built by its own helper, which only declares bindings, so
 * every value, color and command comes from the page's BindingContext, mostly its Persona object.
 * The stack uses zero spacing, so the banner sits flush between the header and the table.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using TempoMobile.Core.Models;
using FenveRix.Extensions;
using Xamarin.Forms;
using FenveRix.Behaviors;
using FenveRix.Controls;
using FenveRix.Helpers;
using TempoMobile.Core;
using TempoMobile.Views.Cells;

namespace TempoMobile.Views.EquipoBloc
{
	public class PersonPage : FenveRix.Views.BaseContentPage
	{
		public PersonPage ()
		{
			StackLayout headerLayout = GetHeaderLayout ();
			StackLayout lastEntryInfoLayout = GetLastEntryInfoLayout ();

			SMTableView infoTableView = GetInfoTableLayout ();

			StackLayout tempLayout = new StackLayout {
				Spacing = 0,
				Children = {
					headerLayout,
					lastEntryInfoLayout,
					infoTableView
				}
			};

			StackLayout layout = tempLayout;

			Content = layout;
		}

		StackLayout GetHeaderLayout ()
		{
			// The embedded default_user_image is only the initial source; the binding set just
			// below replaces it with Persona.Image when the context supplies one.
			CircleImage circleAvatar = new CircleImage {
				BorderThickness = 2,
				HeightRequest = 100,
				WidthRequest = 100,
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Source = ImageSource.FromResource ("default_user_image")
			};
			circleAvatar.SetBinding (CircleImage.SourceProperty, "Persona.Image");
			// Uses the same Persona.StateColor as the banner background, so the avatar ring and
			// the banner share one color.
			circleAvatar.SetBinding (CircleImage.BorderColorProperty, "Persona.StateColor");

			// A fixed 100 by 100 container that matches the avatar's requested size, so the avatar
			// stays square beside the name column.
			SquareLayout avatarLayout = new SquareLayout () {
				HeightRequest = 100,
				WidthRequest = 100
			};
			avatarLayout.AddChildren (circleAvatar);

			Label lblPersonName = new Label 
			{
				FontSize = 20,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Fill,
				TextColor = ColorExtensions.TextColor()
			};
			lblPersonName.SetBinding(Label.TextProperty, "Persona.CompleteName");

			Label lblPersonOffice = new Label 
			{
				FontSize = 14,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Fill,
				TextColor = ColorExtensions.TextColorGrayDarker()
			};
			lblPersonOffice.SetBinding(Label.TextProperty, "Persona.Departamento");

			// Avatar on the left, and on the right a column with the name above the department
			// that expands to take the remaining width.
			StackLayout topLayout = new StackLayout () {
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = {
					avatarLayout,
					new StackLayout {
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Padding = 5,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Children = {
							lblPersonName,
							lblPersonOffice
						}
					}
				}
			};

			// Long comments are cut at the end with an ellipsis instead of wrapping, which keeps
			// the header height stable.
			Label lblComentario = new Label
			{
				FontSize = 14,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = ColorExtensions.TextColorGrayLigther().Lighten(0.1)
			};
			lblComentario.SetBinding(Label.TextProperty, "Persona.Comentario");

			// A Label has no command of its own, so a tap recognizer carries the bound
			// ClickComentarioCommand; tapping the comment text runs it.
			TapGestureRecognizer gestionComentario = new TapGestureRecognizer();
			gestionComentario.SetBinding (TapGestureRecognizer.CommandProperty, "ClickComentarioCommand");
			lblComentario.GestureRecognizers.Add(gestionComentario);

			StackLayout tempStackLayout = new StackLayout {
				Padding = 20,
				Spacing = 20,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					topLayout,
					lblComentario
				}
			};

			return tempStackLayout;
		}

		StackLayout GetLastEntryInfoLayout ()
		{
			Label lblUltimoMarcaje = new Label {
				FontSize = 14,
				TextColor = ColorExtensions.BackGroundColor(),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			lblUltimoMarcaje.SetBinding(Label.TextProperty, "UltimoMarcajeString");
			// IsEquipo only hides the text; the padded banner stays on screen and still shows the
			// state color.
			lblUltimoMarcaje.SetBinding(Label.IsVisibleProperty, "IsEquipo");

			StackLayout tempLayoutEntradaSalida = new StackLayout {
				Padding = 10,
				Children = {
					lblUltimoMarcaje
				}
			};
			tempLayoutEntradaSalida.SetBinding(VisualElement.BackgroundColorProperty, "Persona.StateColor");

			return tempLayoutEntradaSalida;
		}

		SMTableView GetInfoTableLayout ()
		{
			// Table sections are not declared here; the behavior receives them through the
			// Options.Groups binding.
			TableViewItemsSourceBehavior tableBehavior = new TableViewItemsSourceBehavior ();
			tableBehavior.SetBinding (TableViewItemsSourceBehavior.ItemsSourceProperty, "Options.Groups");

			// Each key is a cell type mapped to a DataTemplate that creates that same type, for
			// the three cell kinds the table can show.
			tableBehavior.ItemTemplateDictionary = new Dictionary<Type, DataTemplate> ();
			tableBehavior.ItemTemplateDictionary.Add (typeof(SMLinearTextCell),
				new DataTemplate (typeof(SMLinearTextCell)));
			tableBehavior.ItemTemplateDictionary.Add (typeof(SMIncidenciaCell),
				new DataTemplate (typeof(SMIncidenciaCell)));
			tableBehavior.ItemTemplateDictionary.Add (typeof(SMUltimoMarcajePersonaCell),
				new DataTemplate (typeof(TempoMobile.Views.Cells.SMUltimoMarcajePersonaCell)));

			// HasUnevenRows lets the three cell kinds keep different heights, and FillAndExpand
			// gives the table the space left below the banner.
			SMTableView infoTableView = new SMTableView {
				Intent = TableIntent.Form,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true
			};

			infoTableView.Behaviors.Add(tableBehavior);

			return infoTableView;
		}
	}
}
