/*
 * Builds a profile-editing screen in code, and takes every value and action from bindings on the
 * page's BindingContext, looked up by property name. The constructor adds a save toolbar item. It
 * then stacks two views: a header grid with a background image, a circular photo, name and job
 * labels and photo edit and undo tap areas, and above nothing else, a single-section form table.
 * While building the table, GetDataEditorLayout calls CanChangeUsername to decide whether the
 * username entry is enabled and CanChangePassword to decide whether the password row is added at
 * all. Both checks run only once, during construction, so a later change to the settings they read
 * does not affect an open page.
 */
using System;
using ImageCircle.Forms.Plugin.Abstractions;
using FenveRix.Controls;
using FenveRix.Extensions;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views
{
	public class PerfilPersonalPage : FenveRix.Views.BaseContentPage
	{
		SMLinearTextCell _changeState;

		Image _circleImage;
		Label _usernameLabel;

		SMEntryCell _userNameCell;
		SMEntryCell _emailCell;
		SMLinearTextCell _languageCell;

		public PerfilPersonalPage()
		{
			var saveBarItem = new ToolbarItem();
			saveBarItem.SetBinding(MenuItem.TextProperty, "SaveLabel");
			// Only UWP gets an icon here; on iOS and Android the icon is null, so the item shows
			// its bound text, and on any other platform Icon is left unset.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					saveBarItem.Icon = null;
					break;
				case Device.Android:
					saveBarItem.Icon = null;
					break;
				case Device.UWP:
					saveBarItem.Icon = "ic_toolbar_save.png";
					break;
			}
			saveBarItem.SetBinding(MenuItem.CommandProperty, "SaveCommand");
			ToolbarItems.Add(saveBarItem);

			var pageContent = new StackLayout
			{
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					GetHeaderLayout(),
					GetDataEditorLayout() 
				}
			};

			// The scroll view lets the 250-unit header and the table scroll together when their
			// combined height is greater than the screen.
			Content = new ScrollView
			{
				IsClippedToBounds = true,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = pageContent
			};
		}

		/// <summary>
		/// Get Header Layout
		/// </summary>
		View GetHeaderLayout()
		{
			// This one recognizer is attached to both the circle image and the edit control, so
			// tapping either runs PickPhotoCommand.
			var pickImageTap = new TapGestureRecognizer();
			pickImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "PickPhotoCommand");

			// Header Image
			var blurImage = new Image
			{
				Aspect = Aspect.AspectFill,
				Source = ImageSource.FromResource("blur_image")
			};

			_circleImage = new CircleImage
			{
				BorderColor = ColorExtensions.WhiteTextColor(),
				BorderThickness = 2,
				HeightRequest = 125.ToPlatformUnits(),
				WidthRequest = 125.ToPlatformUnits(),
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.Center
			};
			_circleImage.SetBinding(Image.SourceProperty, "UserImage");
			_circleImage.GestureRecognizers.Add(pickImageTap);

			_usernameLabel = new Label
			{
				TextColor = ColorExtensions.WhiteTextColor(),
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			_usernameLabel.SetBinding(Label.TextProperty, "NombreUsuario");

			var jobLablel = new Label
			{
				TextColor = ColorExtensions.WhiteTextColor(),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			jobLablel.SetBinding(Label.TextProperty, "UserJob");

			var profileImageStack = new StackLayout
			{
				Padding = new Thickness(10, 40, 10, 20),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.Start,
				Children = {
					_circleImage,
					_usernameLabel,
					jobLablel
				}
			};

			var editControl = new StackLayout
			{
				HeightRequest = 60.ToPlatformUnits(),
				WidthRequest = 60.ToPlatformUnits(),
				Padding = new Thickness(20),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new Image
					{
						HeightRequest = 20.ToPlatformUnits(),
						WidthRequest = 20.ToPlatformUnits(),
						Source = ImageSource.FromResource("edit_white"),
						Aspect = Aspect.AspectFit,
						VerticalOptions= LayoutOptions.EndAndExpand,
						HorizontalOptions=LayoutOptions.EndAndExpand
					}
				}
			};
			editControl.GestureRecognizers.Add(pickImageTap);

			var undoImage = new Image
			{
				HeightRequest = 20.ToPlatformUnits(),
				WidthRequest = 20.ToPlatformUnits(),
				Source = ImageSource.FromResource("undo_white"),
				Aspect = Aspect.AspectFit,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			// Only the icon is hidden; the 60x60 undoControl around it keeps its place in the
			// grid's bottom-left cell.
			undoImage.SetBinding(IsVisibleProperty, "UndoVisibility");

			var undoControl = new StackLayout
			{
				HeightRequest = 60.ToPlatformUnits(),
				WidthRequest = 60.ToPlatformUnits(),
				Padding = new Thickness(20),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					undoImage
				}
			};

			var undoPhotoTap = new TapGestureRecognizer();
			undoPhotoTap.SetBinding(TapGestureRecognizer.CommandProperty, "UndoPhotoCommand");

			undoControl.GestureRecognizers.Add(undoPhotoTap);

			// The grid has two rows and three columns; the header's total height comes from
			// HeightRequest, and row 1 is auto-sized to its content.
			var headerLayout = new Grid
			{
				HeightRequest = 250.ToPlatformUnits(),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			// Children.Add(view, left, right, top, bottom) uses exclusive right and bottom bounds.
			// So (0, 3, 0, 2) covers all three columns and both rows, and the blur image added
			// first is drawn beneath the profile stack that covers the same area.
			headerLayout.Children.Add(blurImage, 0, 3, 0, 2);
			headerLayout.Children.Add(profileImageStack, 0, 3, 0, 2);
			// Bounds (2, 3, 1, 2) put the edit control in column 2, row 1 (bottom right), and (0,
			// 1, 1, 2) put the undo control in column 0, row 1 (bottom left). Both are added after
			// the full-size children, so they sit on top.
			headerLayout.Children.Add(editControl, 2, 3, 1, 2);
			headerLayout.Children.Add(undoControl, 0, 1, 1, 2);
			return headerLayout;
		}

		/// <summary>
		/// Get Editor Layout
		/// </summary>
		View GetDataEditorLayout()
		{
			// SetUp Table
			var dataTable = new SMTableView
			{
				Root = new TableRoot(""),
				Intent = TableIntent.Form,
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// MainLabel starts with a settings text that the EstadoLabel binding can replace.
			_changeState =
				new SMLinearTextCell { MainLabel = TMSettings.Textos.ESTADO };
			_changeState.ShowDisclosure();
			_changeState.SetBinding(SMLinearTextCell.MainLabelProperty, "EstadoLabel");
			_changeState.SetBinding(SMLinearTextCell.SecondaryLabelProperty, "Estado");
			_changeState.SetBinding(SMLinearTextCell.ClickCommandProperty, "ChangeStateCommand");

			_userNameCell = new SMEntryCell
			{
				HorizontalTextAlignment = TextAlignment.End,
				LabelColor = ColorExtensions.TextColorGrayDarker(),
				IsEnabled=CanChangeUsername()
			};
			_userNameCell.SetBinding(SMEntryCell.LabelProperty, "UsernameLabel");
			// TwoWay, so edits in the cell are written back to the context's Username.
			_userNameCell.SetBinding(SMEntryCell.TextProperty, "Username",BindingMode.TwoWay);

			_emailCell = new SMEntryCell
			{
				HorizontalTextAlignment = TextAlignment.End,
				LabelColor = ColorExtensions.TextColorGrayDarker()
			};
			_emailCell.SetBinding(SMEntryCell.LabelProperty, "UserMailLabel");
            _emailCell.SetBinding(SMEntryCell.TextProperty, "UserMail", BindingMode.TwoWay);

			_languageCell =
				new SMLinearTextCell { MainLabel = TMSettings.Textos.IDIOMA };
			_languageCell.ShowDisclosure();
			_languageCell.SetBinding(SMLinearTextCell.MainLabelProperty, "LanguageLabel");
			_languageCell.SetBinding(SMLinearTextCell.SecondaryLabelProperty, "LanguageName");
			_languageCell.SetBinding(SMLinearTextCell.ClickCommandProperty, "ChangeLanguageCommand");

			var changePasswordCell = new SMLinearTextCell().ShowDisclosure();
			changePasswordCell.SetBinding(SMLinearTextCell.MainLabelProperty, "ChangePasswordLabel");
			changePasswordCell.SetBinding(SMLinearTextCell.ClickCommandProperty, "ChangePasswordCoomand");

			var changeHomePageCell = new SMLinearTextCell()
			{
				MainLabel = TMSettings.Textos.PAGINA_INICIAL
			};
			changeHomePageCell.ShowDisclosure();

			changeHomePageCell.SetBinding(SMLinearTextCell.MainLabelProperty, "PaginaInicialLabel");
			changeHomePageCell.SetBinding(SMLinearTextCell.SecondaryLabelProperty, "PaginaInicialValue");
			changeHomePageCell.SetBinding(SMLinearTextCell.ClickCommandProperty, "ChangePaginaInicialCommand");

			// Row order is state, username, the optional password row, email, home page, then
			// language.
			var rootTable = new TableSection(string.Empty);

			rootTable.Add(_changeState);
			rootTable.Add(_userNameCell);

			// When this is false, the password cell is still built but never added to the table.
			if(CanChangePassword())
				rootTable.Add(changePasswordCell);
			
			rootTable.Add(_emailCell);

			rootTable.Add(changeHomePageCell);

			rootTable.Add(_languageCell);
			dataTable.Root.Add(rootTable);

			return dataTable;
		}

		bool CanChangePassword()
        {
			// The Version(string) constructor throws if ApiAssemblyVersion is null or unparsable.
			// "8.5.2" is below 9.0.0 and takes the login-type rule, and "9.0.0" takes the
			// CANCHANGEPASSWORD rule. "9.0" has an undefined build component, so it compares below
			// 9.0.0 and takes the login-type rule.
			Version currentVersion = new Version(VersionSettings.ApiAssemblyVersion);
			Version controlVersion = new Version(9, 0, 0);
			if (currentVersion < controlVersion)
			{
				// Before 9.0.0, only the value 0 of TIPO_INICIO_SESION allows a password change.
				if (TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION == 0)
				{
					return true;
				}
			}
			else
			{
				if (TMSettings.UsuarioSettings.CANCHANGEPASSWORD)
				{
					return true;
				}
			}
			return false;
		}

		bool CanChangeUsername()
		{
			// Splits on the same version boundary as CanChangePassword, and both branches also
			// require EDITAR_PERFIL_PERSONAL. From 9.0.0 on, the username depends on the
			// CANCHANGEPASSWORD flag too.
			Version currentVersion = new Version(VersionSettings.ApiAssemblyVersion);
			Version controlVersion = new Version(9, 0, 0);
			if (currentVersion < controlVersion)
			{
				if (TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION == 0 && TMSettings.PermisosSettings.EDITAR_PERFIL_PERSONAL)
				{
					return true;
				}
			}
			else
			{
				if (TMSettings.UsuarioSettings.CANCHANGEPASSWORD && TMSettings.PermisosSettings.EDITAR_PERFIL_PERSONAL)
				{
					return true;
				}
			}
			return false;
		}
	}
}
