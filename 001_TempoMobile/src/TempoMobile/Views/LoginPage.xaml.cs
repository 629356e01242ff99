/*
 * Builds the login screen entirely in code and wires its controls to view-model properties and
 * commands by name through data binding. The constructor first picks a size class from the display
 * height and turns it into a LoginClassStyleModel, which the header and body builders then read,
 * so that style must exist before they run. Header, body and footer are stacked into one column,
 * and non-UWP platforms add a tappable settings icon above it, while UWP shows a toolbar item
 * instead. Return-key behaviour for the two entries is set up each time the page appears, not in
 * the constructor.
 */
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Controls;
using TempoMobile.Core;
using TempoMobile.Core.Enumerations;
using TempoMobile.Services;
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    /// <summary>
    /// The entry fields are kept as fields because the login button, the return-key setup and
    /// OnAppearing all reach them after the body has been built.
    /// </summary>
    public class LoginPage : BaseContentPage
    {
        private SMEntry _usernameEntry;
        private SMEntry _passwordEntry;
        private LoginClassStyleModel _screenStyle;
        public LoginPage()
        {
            // Heights from 500 to 650 inclusive stay Normal; for example a height of 480 gives
            // Small and 700 gives Large.
            var screenSize = eScreenSize.Normal;
            var height = DisplayService.Height;
            if (height < 500)
            {
                screenSize = eScreenSize.Small;
            }
            else if (height > 650)
            {
                screenSize = eScreenSize.Large;
            }

            // This must run before GetHeaderLayout and GetBodyLayout below, since both read
            // _screenStyle and would hit a null reference without it.
            _screenStyle = GetStyleForScreenSize(screenSize);

            if (Device.RuntimePlatform != "UWP")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            
            var commonGrid = new StackLayout { Spacing = 10 };
            commonGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            commonGrid.BackgroundColor = Colors.GetMainColor();

            // Header comun
            commonGrid.Children.Add(GetHeaderLayout());

            // Body comun
            commonGrid.Children.Add(GetBodyLayout());

            // Footer comun
            commonGrid.Children.Add(GetFooterLayout());

            // Non-UWP platforms get the settings icon inside the page itself, because their
            // navigation bar is hidden above, while UWP keeps its bar and puts the same command on
            // a toolbar item.
            StackLayout mainGrid = null;
            if (Device.RuntimePlatform != "UWP")
            {
                var configLayout = GetConfiguracionExternaLayout();

                mainGrid = new StackLayout
                {
                    BackgroundColor = Colors.GetMainColor(),
                    Children = { configLayout, commonGrid }
                };

                // A reported height of exactly 812 on iOS gets a 50-unit top margin; every other
                // case gets top padding, 20 on iOS and 0 elsewhere.
                if (Device.RuntimePlatform == "iOS" && height == 812)
                {
                    var topMargin = Device.RuntimePlatform == "iOS" ? 50 : 0;
                    mainGrid.Margin = new Thickness(0, topMargin, 0, 0);
                }
                else
                {
                    var topMargin = Device.RuntimePlatform == "iOS" ? 20 : 0;
                    mainGrid.Padding = new Thickness(0, topMargin, 0, 0);
                }
            }
            else
            {
                var configurationButton = new ToolbarItem();

                configurationButton.Text = TMSettings.Textos.CONFIGURACION;

                // Binds to the same command name as the tap on the settings icon, so both
                // platforms open the external configuration the same way.
                configurationButton.SetBinding(MenuItem.CommandProperty, "NavigateToExternalConfigurationCommand");

                configurationButton.Icon = "settings_white.png";

                ToolbarItems.Add(configurationButton);


                // Inside this UWP branch the platform is never iOS, so the top padding works out
                // to 0.
                var topMargin = Device.RuntimePlatform == "iOS" ? 20 : 0;
                
                mainGrid = new StackLayout
                {
                    Padding = new Thickness(0, topMargin, 0, 0),
                    BackgroundColor = Colors.GetMainColor(),
                    Children = { commonGrid }
                };
            }

            // The whole content, settings icon included, is shown or hidden by the view model's
            // ShowView value, and the ScrollView lets the form scroll when it is taller than the
            // screen.
            mainGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowView");
            var scrollView = new ScrollView { BackgroundColor = Colors.GetMainColor() };
            scrollView.Content = mainGrid;
            Content = scrollView;

            BackgroundColor = Colors.GetMainColor();
        }

        #region Generadores de View
        #region Configuracion externa
        private StackLayout GetConfiguracionExternaLayout()
        {
            // Si es Universal el tamanio de la imagen de configuracion es mas grande
            var imageSize = Device.RuntimePlatform == "UWP" ? 50 : 35;

            var configImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSource.FromResource("settings" + (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? "_black" : "")),
                HeightRequest = imageSize.ToPlatformUnits(),
                WidthRequest = imageSize.ToPlatformUnits()
            };

            // On non-UWP the 55-unit container minus 10 units of padding on each side leaves 35
            // units, exactly the icon size, so the larger container only widens the tap area.
            var imageContainerSize = Device.RuntimePlatform == "UWP" ? 70 : 55;
            var imageContainerOffset = Device.RuntimePlatform == "UWP" ? 20 : 10;


            var imageContainer = new StackLayout
            {
                HeightRequest = imageContainerSize.ToPlatformUnits(),
                WidthRequest = imageContainerSize.ToPlatformUnits(),

                Padding = new Thickness(imageContainerOffset.ToPlatformUnits(), imageContainerOffset.ToPlatformUnits()),
                Children =
            {
                configImage
            }
            };

            var imageContainerTap = new TapGestureRecognizer();

            // The gesture sits on the container rather than the image, so a tap on the padding
            // around the icon also runs the command.
            imageContainerTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToExternalConfigurationCommand");

            imageContainer.GestureRecognizers.Add(imageContainerTap);

            return imageContainer;
        }
        #endregion
        #region Header
        private StackLayout GetHeaderLayout()
        {
            // The user image is only visible on Normal and Large screens, as decided in
            // GetStyleForScreenSize, which saves vertical space on small displays.
            var size = Device.RuntimePlatform == "UWP" ? 130 : 115;

            var imagesBrinevel = new StackLayout { Spacing = 10.ToPlatformUnits() };
            imagesBrinevel.Padding = new Thickness(0, 0, 0, 20);
            // EndAndExpand takes up the spare height above and pushes the images down toward the
            // form.
            imagesBrinevel.VerticalOptions = LayoutOptions.EndAndExpand;
            imagesBrinevel.Children.Add(new Image
            {
                Source = ImageSource.FromResource("user" + (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark
                    ? "_dark" : "")),
                HeightRequest = size.ToPlatformUnits(),
                WidthRequest = size.ToPlatformUnits(),
                IsVisible = _screenStyle.UserImageVisibility
            });
            imagesBrinevel.Children.Add(new Image
            {
                Source = ImageSource.FromResource("logotempomobile" + (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark
                    ? "_dark" : "")),
                HeightRequest = 50
            });

            return imagesBrinevel;
        }
        #endregion
        #region Body
        private StackLayout GetBodyLayout()
        {
            #region UsernameEntry
            // Text binds to Username; Entry.TextProperty defaults to two-way binding, so typing
            // updates the view model.
            _usernameEntry = new SMEntry
            {
                HasBorder = false,
                Placeholder = TMSettings.Textos.USUARIO,
                TextColor = ColorExtensions.WhiteTextColor(),
                PlaceholderTextColor = ColorExtensions.PlaceHolderTextLogin,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                HeightRequest = _screenStyle.EntryHeight,
            };
            _usernameEntry.SetBinding(Entry.TextProperty, "Username");
            // Both entries and the divider share ShowFormButtons, so the whole input block hides
            // together, while the save-credentials row has its own flag.
            _usernameEntry.SetBinding(VisualElement.IsVisibleProperty, "ShowFormButtons");
            #endregion

            #region ContraseniaEntry
            _passwordEntry = new SMEntry
            {
                HasBorder = false,
                Placeholder = TMSettings.Textos.PASSWORD,
                TextColor = ColorExtensions.WhiteTextColor(),
                PlaceholderTextColor = ColorExtensions.PlaceHolderTextLogin,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                IsPassword = true,
                HeightRequest = _screenStyle.EntryHeight
            };
            _passwordEntry.SetBinding(Entry.TextProperty, "Password");
            _passwordEntry.SetBinding(VisualElement.IsVisibleProperty, "ShowFormButtons");
            #endregion

            #region IngresarBoton
            // Same height as the entries, so on a Large screen it also takes the larger image-size
            // value.
            var loginButton = new Button
            {
                Text = TMSettings.Textos.LOGIN,
                BackgroundColor = Colors.BackgroundColorButtonLogin,
                TextColor = ColorExtensions.WhiteTextColor(),
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = 0,
                HeightRequest = _screenStyle.EntryHeight
            };
            // The Command runs LoginCommand while the Clicked handler below removes focus from
            // both entries, which dismisses the on-screen keyboard.
            loginButton.SetBinding(Button.CommandProperty, "LoginCommand");
            loginButton.Clicked += (sender, e) =>
            {
                _usernameEntry.Unfocus();
                _passwordEntry.Unfocus();
            };
            #endregion

            #region GuardarCredenciales
            var saveSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                ThumbColor = ColorExtensions.ThumbColorLogin,
                OnColor = ColorExtensions.GreenSwitchColor
            };
            saveSwitch.SetBinding(Switch.IsToggledProperty, "SaveCredentials");
            var saveLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 5),
                Children = {
                    new Label{
                        Text = TMSettings.Textos.GUARDAR_CREDENCIALES,
                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                        TextColor = ColorExtensions.WhiteTextColor(),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    },
                    saveSwitch
                }
            };
            saveLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowSaveCredentials");
            // A one-unit-high strip drawn between the username and password entries as a separator
            // line.
            var divider = new StackLayout { HeightRequest = 1 };
            divider.BackgroundColor = ColorExtensions.BackGroundColor();
            divider.SetBinding(VisualElement.IsVisibleProperty, "ShowFormButtons");
            #endregion

            #region Ensamble
            var layout = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        // Entries and divider sit in one lighter-coloured block with 20 units of
                        // left padding, so the text lines up inside the block rather than at the
                        // screen edge.
                        VerticalOptions = LayoutOptions.Fill,
                        BackgroundColor = Colors.GetMainColor().Lighter(),
                        Spacing = 0,
                        Padding = new Thickness(20,0,0,0),
                        Children =
                        {
                            _usernameEntry,
                            divider,
                            _passwordEntry
                        }
                    },
                    loginButton,
                    saveLayout
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            #endregion

            return layout;
        }
        #endregion
        #region Footer
        private StackLayout GetFooterLayout()
        {

            var size = 40;

            // UWP uses a larger footer logo, 50 instead of 40, like the other UWP size increases
            // on this page.
            if (Device.RuntimePlatform == "UWP")
            {
                size = 50;
            }

            var imagesBrinevel = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 20),
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children =
                {
                    new Image{
                        Source = ImageSource.FromResource("logoobtavan" + (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark
                        ? "_dark" : "")),
                        HeightRequest = size.ToPlatformUnits()
                    },
                }
            };
            return imagesBrinevel;
        }
        #endregion
        #endregion

        /// <summary>
        /// Called from OnAppearing, and it must run before the password entry's return key is
        /// pressed, because that handler executes the command bound here.
        /// </summary>
        private void ConfigurarReturnKeys()
        {
            _usernameEntry.ReturnKey = ReturnKeyType.Next;
            _passwordEntry.ReturnKey = ReturnKeyType.Done;
            // The password entry's return key then triggers the same LoginCommand as the login
            // button.
            _passwordEntry.SetBinding(SMEntry.ReturnKeyActionCommandProperty, "LoginCommand");
        }

        /// <summary>
        /// Turns the size class into concrete values: non-UWP uses 40 for entries and 55 on Large
        /// screens, UWP uses 60 and 70.
        /// </summary>
        private LoginClassStyleModel GetStyleForScreenSize(eScreenSize size)
        {
            var imagesSize = 55;
            var entryHeight = 40;

            if (Device.RuntimePlatform == "UWP")
            {
                imagesSize = 70;
                entryHeight = 60;
            }

           

            var userImageVisibility = size == eScreenSize.Normal || size == eScreenSize.Large;
            // For example a Large non-UWP screen gets 55 converted by ToPlatformUnits, while Small
            // and Normal get 40 converted; the result is used for both entries and the login
            // button.
            var entryHeightDP = (size == eScreenSize.Large ? imagesSize : entryHeight).ToPlatformUnits();

            return new LoginClassStyleModel()
            {
                UserImageVisibility = userImageVisibility,
                EntryHeight = entryHeightDP
            };
        }

        #region Page LifeCycle
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ConfigurarReturnKeys();
            // Handlers are assigned with = rather than added with +=, so calling OnAppearing again
            // when the page reappears replaces them instead of stacking duplicates.
            _usernameEntry.OnReturnKeyPressed = () =>
            {
                _passwordEntry.Focus();
            };
            _passwordEntry.OnReturnKeyPressed = () =>
            {
                // Runs LoginCommand through the binding set in ConfigurarReturnKeys, passing no
                // parameter.
                _passwordEntry.ReturnKeyActionCommand.Execute(null);
            };
        }
        #endregion
    }

    /// <summary>
    /// Per-screen layout values computed once in the constructor; EntryHeight is already converted
    /// to platform units.
    /// </summary>
    public class LoginClassStyleModel
    {
        public bool UserImageVisibility { get; set; }

        public int EntryHeight { get; set; }
    }
}
