/*
 * Builds the clock-in and clock-out screen in code and binds every dynamic value to MarcajesPageVM
 * properties, so the page itself keeps no state. The constructor calls one builder method per
 * region and stacks the results in order: a form with the clock, date and location, the task and
 * options buttons, then the in and out buttons. Below the form come a dated header and either the
 * list of entry pairs or an empty-state panel, all inside a pull-to-refresh scroll view. Styles
 * with data triggers swap button colors and icons when view model flags change. Date texts and
 * theme-based colors are fixed once, when the page is built.
 */
using System;
using System.Globalization;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Styles;
using TempoMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.Controls;
using FenveRix.Behaviors;
using TempoMobile.Views.Cells;
using FenveRix.Converters;
using FenveRix.Controls;


namespace TempoMobile.Views.Marcajes
{
    /// <summary>
    /// The page has no fields: the constructor is the only place the view tree is assembled, and
    /// all runtime values reach it through bindings resolved against the page's BindingContext.
    /// </summary>
    public class MarcajesPage : BaseContentPage
    {
        public MarcajesPage()
        {
            var addToolbarItem = new HideableToolbarItem
            {
                Icon = "ic_toolbar_add.png",
                Parent = this,
                Priority = 0
            };
            // The command path is a string literal rather than nameof, so renaming
            // NavigateToMarcajeManualCommand on the view model breaks this binding without a
            // compile error; Xamarin.Forms only logs a failed binding and does not throw.
            addToolbarItem.SetBinding(MenuItem.CommandProperty, "NavigateToMarcajeManualCommand");
            ToolbarItems.Add(addToolbarItem);
            // The standard ToolbarItem has no visibility property, so HideableToolbarItem supplies
            // IsVisibleProperty, driven here by VisibleMarcajeManual.
            addToolbarItem.SetBinding(HideableToolbarItem.IsVisibleProperty, nameof(MarcajesPageVM.VisibleMarcajeManual));

            var historyToolbarItem = new HideableToolbarItem
            {
                Icon = "ic_toolbar_list.png",
                Parent = this,
                Priority = 1
            };
            // Like the add item, this binds ShowHistoryListEntries by literal string, so the
            // compiler does not check the name; priority 1 places this item after the add item,
            // which has priority 0.
            historyToolbarItem.SetBinding(MenuItem.CommandProperty, "ShowHistoryListEntries");
            ToolbarItems.Add(historyToolbarItem);
            historyToolbarItem.SetBinding(HideableToolbarItem.IsVisibleProperty, nameof(MarcajesPageVM.ShowHistory));


            var marcajesSectionLayout = HeaderMarcajesDia();
            var listOfMarcajes = SetupList();
            // The list and the empty-state panel both read SinMarcajes, the list through
            // NegateConverter and the panel directly, so the two bindings are paired on one flag
            // and must be changed together.
            listOfMarcajes.SetBinding(IsVisibleProperty, new Binding(nameof(MarcajesPageVM.SinMarcajes), BindingMode.OneWay, new NegateConverter()));
            var sinMarcajes = SinMarcajesLayout();
            sinMarcajes.SetBinding(IsVisibleProperty, nameof(MarcajesPageVM.SinMarcajes));


            // Children are added in display order: the entry form, then the dated header, then a
            // container holding both the list and the empty-state panel.
            var overlayLayout = new StackLayout { Spacing = 10 };
            overlayLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            overlayLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            overlayLayout.BackgroundColor = Color.Transparent;
            overlayLayout.Children.Add(GetEntriesFormLayout());
            overlayLayout.Children.Add(marcajesSectionLayout);
            overlayLayout.Children.Add(new StackLayout
            {
                BackgroundColor = ColorExtensions.BackGroundColorMarcajes(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { listOfMarcajes, sinMarcajes }
            });
            // The SetBinding calls chained here are extension methods that return the view. The
            // standard SetBinding returns void and could not be chained. IsRefreshing is OneWay,
            // so the view model alone decides when the spinner stops.
            Content = new RefreshView()
            {
                Content = new ScrollView
                {
                    IsClippedToBounds = true,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = overlayLayout
                }
            }
            .SetBinding(RefreshView.CommandProperty, nameof(MarcajesPageVM.RefreshCommand))
            .SetBinding(RefreshView.IsRefreshingProperty, nameof(MarcajesPageVM.IsRefreshing), BindingMode.OneWay);
        }


        /// <summary>
        /// Only delegates to GetEntryInfoLayout, so both names yield the same form.
        /// </summary>
        StackLayout GetEntriesFormLayout()
        {
            return GetEntryInfoLayout();
        }

        StackLayout GetEntryInfoLayout()
        {
            // The in button has no style: its background is set directly to InColor and never
            // changes with view model state.
            var inButton = new SMButton
            {
                TextColor = Color.White,
                BackgroundButtonColor = Colors.InColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = new FileImageSource { File = "entrarfichar.png" }
            }
            .SetBinding(SMButton.TextProperty, nameof(MarcajesPageVM.EntradaText))
            .SetBinding(SMButton.CommandProperty, nameof(MarcajesPageVM.InCommand));
            // The out button's background comes from GetStyleOutButton, whose trigger greys it out
            // when EnabledSalida is false. IsEnabled is bound to the same property, so the look
            // and the clickability change together.
            var outButton = new SMButton
            {
                Style = GetStyleOutButton(),
                TextColor = Color.White,
                HeightRequest = 45.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = new FileImageSource { File = "salirfichar.png" }
            }
            .SetBinding(SMButton.TextProperty, nameof(MarcajesPageVM.SalidaText))
            .SetBinding(SMButton.CommandProperty, nameof(MarcajesPageVM.OutCommand))
            .SetBinding(SMButton.IsEnabledProperty, nameof(MarcajesPageVM.EnabledSalida));
            var dateAndPosition = GetHourDateAndPositionLayout();
            var pickerLayout = GetTareaLayout();
            var entryOptionsLayout = GetEntryOptionsLayout();
            // The form stacks the clock block, the task button, the options button and finally the
            // in/out grid, with 15 platform units between them.
            return new StackLayout
            {
                Padding = new Thickness(10, 0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15.ToPlatformUnits(),
                Children =
                {
                    dateAndPosition,
                    pickerLayout,
                    entryOptionsLayout,
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = {
                            GetEntryInfoGridLayout()
                            .AddChildren(inButton, left: 0, right: 1, top: 0, bottom: 1)
                            .AddChildren(outButton, left: 1, right: 2, top: 0, bottom: 1)
                        }
                    }
                },
            };
        }

        /// <summary>
        /// Two equal star columns split the width left after ColumnSpacing: on a 300-unit row, each
        /// button gets (300 - 15) / 2 = 142.5 units.
        /// </summary>
        Grid GetEntryInfoGridLayout()
        {
            return new Grid
            {
                ColumnSpacing = 15,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };
        }

        View GetHourDateAndPositionLayout()
        {
            // The large clock text comes from Hour. The font size is scaled through
            // ToPlatformUnits, so the final size depends on the platform.
            var hours = new SMHoursLabel
            {
                FontSize = 80.ToPlatformUnits(),
                TextColor = Styles.Colors.GetMainColor(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            }.SetBinding(Label.TextProperty, nameof(MarcajesPageVM.Hour), BindingMode.TwoWay);

            var date = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Styles.Colors.GetMainColor(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.SetBinding(Label.TextProperty, nameof(MarcajesPageVM.Date), BindingMode.TwoWay);


            return new StackLayout
            {
                Padding = new Thickness(10, 30, 10, 20),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10.ToPlatformUnits(),
                Children = { hours, date, GetPositionAccuracyLayout() }
            };
        }

        /// <summary>
        /// Builds the location row, an icon beside LocationMessage. The whole row becomes one tap
        /// target that opens the position screen.
        /// </summary>
        StackLayout GetPositionAccuracyLayout()
        {
            var positionAccuracy = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Styles.Colors.GetMainColor(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }.SetBinding(Label.TextProperty, nameof(MarcajesPageVM.LocationMessage));
            var image = new Image
            {
                Source = ImageSource.FromResource("location", null),
                WidthRequest = 50.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(10, 5),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { image, positionAccuracy }
            };

            var content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { stackLayout }
            };

            // One recognizer instance is shared by the container and all its descendants through
            // AddGesture, so a tap on the icon, the label or the padding runs
            // NavigateToPositionCommand.
            var gesture = new TapGestureRecognizer();
            gesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MarcajesPageVM.NavigateToPositionCommand));
            AddGesture(content, gesture);
            return content;
        }

        View GetTareaLayout()
        {
            // The variable is typed as SMButton but holds a BorderSMButton, so the bindings below
            // use SMButton's properties, and the border settings live only in the initializer.
            SMButton pickerLayout = new BorderSMButton
            {
                BorderColor = Colors.GetMainColor(),
                VerticalOptions = LayoutOptions.Fill,
                BorderWidth = 2,
                HeightRequest = 45.ToPlatformUnits(),
                BackgroundButtonColor = Colors.GetMainColor(),
                TextColor = Color.White
            };
            pickerLayout.SetBinding(SMButton.TextProperty, nameof(MarcajesPageVM.TareaButtonText), BindingMode.TwoWay);
            pickerLayout.SetBinding(SMButton.CommandProperty, nameof(MarcajesPageVM.NavigateToListTareasCommand));
            // When TareaButtonVisibility is false the button is hidden, and a hidden StackLayout
            // child takes no space, so the options button moves up.
            pickerLayout.SetBinding(IsVisibleProperty, nameof(MarcajesPageVM.TareaButtonVisibility));
            return pickerLayout;
        }

        View GetEntryOptionsLayout()
        {
            // The style supplies background, text color and icon, while BorderColor and
            // BorderWidth are set locally and stay the same in both states.
            var buttonOptions = new BorderSMButton
            {
                BorderWidth = 2,
                BorderColor = Colors.GetMainColor(),
                Style = GetStyleEntryOptions(),
                HeightRequest = 45.ToPlatformUnits(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonOptions.SetBinding(SMButton.TextProperty, nameof(MarcajesPageVM.OptionsLabel));
            buttonOptions.SetBinding(SMButton.CommandProperty, nameof(MarcajesPageVM.NavigateToEntriesOptionsCommand));
            return buttonOptions;
        }

        Style GetStyleOutButton()
        {
            // The setter in this trigger applies only while EnabledSalida is false. When the flag
            // turns true again the setter is withdrawn and the style's OutColor background
            // returns.
            var dataTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(MarcajesPageVM.EnabledSalida), BindingMode.Default),
                Value = false,
                Setters = { new Setter { Property = SMButton.BackgroundButtonColorProperty, Value = Color.Gray.Lighten(0.1) } }
            };

            return new Style(typeof(StackLayout))
            {
                Setters = { new Setter { Property = SMButton.BackgroundButtonColorProperty, Value = TempoMobile.Styles.Colors.OutColor } },
                Triggers = { dataTrigger }
            };
        }

        Style GetStyleEntryOptions()
        {
            // When EntryHasOptions is true, the colors invert: main-color background, white text
            // and the white icon replace the default background, main-color text and blue icon.
            var dataTrigger = new DataTrigger(typeof(SMButton))
            {
                Binding = new Binding(nameof(MarcajesPageVM.EntryHasOptions), BindingMode.Default),
                Value = true,
                Setters = {
                    new Setter { Property = SMButton.BackgroundButtonColorProperty, Value = Colors.GetMainColor() },
                    new Setter { Property = SMButton.TextColorProperty, Value = Color.White },
                    new Setter { Property = SMButton.ImageProperty, Value = new FileImageSource { File = "settings_white.png" } }
                }
            };
            return new Style(typeof(SMButton))
            {
                Setters = {
                    new Setter { Property = SMButton.BackgroundButtonColorProperty, Value = ColorExtensions.BackGroundColor() },
                    new Setter { Property = SMButton.TextColorProperty, Value =  Colors.GetMainColor() },
                    new Setter { Property = SMButton.ImageProperty, Value = new FileImageSource { File = "settings_blue.png" } }
                },
                Triggers = { dataTrigger }
            };
        }

        /// <summary>
        /// Recursively adds the given gesture to the given view and all childs that
        /// are of type <see cref="Layout{T}"/>.
        /// </summary>
        /// <param name="view">View to which the gesture should be added.</param>
        /// <param name="gesture">Gesture to add.</param>
        void AddGesture(View view, TapGestureRecognizer gesture)
        {
            // The gesture is added before the type check, so leaf views such as labels and images
            // receive it too, not only layouts.
            view.GestureRecognizers.Add(gesture);

            // terminal condition
            if (!(view is Layout<View> layout))
                return;

            // The recursion goes depth first through Layout<View> children only. ContentView,
            // Frame and ScrollView derive from Layout but not Layout<View>, so content nested
            // inside them would not get the gesture.
            foreach (var child in layout.Children)
                AddGesture(child, gesture);
        }

        private View SetupList()
        {
            // The behavior fills the StackLayout from ListParesMarcajes, one
            // GroupedEntriesViewCellMarcajes per item. A StackLayout does not virtualize, so every
            // row is created, and scrolling comes from the outer ScrollView.
            var listOfEntriesBehavior = new StackLayoutItemsSourceBehavior();
            listOfEntriesBehavior.SetBinding(StackLayoutItemsSourceBehavior.ItemsSourceProperty, nameof(MarcajesPageVM.ListParesMarcajes));
            listOfEntriesBehavior.ItemTemplate = new DataTemplate(typeof(GroupedEntriesViewCellMarcajes));
            return
                new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Behaviors = { listOfEntriesBehavior }
                };
        }

        private StackLayout SinMarcajesLayout()
        {
            // The culture is the neutral Spanish one, so the short date pattern "d" ignores the
            // device locale, and the text is computed once from DateTime.Today when the page is
            // built.
            var culture = new CultureInfo("ES");
            var dateLabel = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                Text = DateTime.Today.Date.ToString("d", culture),
            };
            var stackDateHeader = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Colors.TitleColor,
                Padding = new Thickness(20, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { dateLabel }
            };

            // The two service images sit side by side above the explanatory text and have no
            // bindings or gestures.
            var startService = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Source = ImageSource.FromResource("entrarfichar", null),
            };
            var endService = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Source = ImageSource.FromResource("salirfichar", null),
            };

            var textLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Colors.GrayTextColor,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The empty-state message comes entirely from SinMarcajesText, so the view model
            // controls its wording.
            textLabel.SetBinding(Label.TextProperty, nameof(MarcajesPageVM.SinMarcajesText));

            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Children = {
                    new StackLayout
                    {
                        // EndAndExpand pushes the image row toward the bottom of its share of
                        // space, and the label's StartAndExpand pulls it to the top of its share,
                        // so the images and the text meet near the middle.
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        Spacing = 20,
                        Children = {
                            startService,
                            endService
                        }
                    },
                    textLabel
                }
            };

            return stackLayout;
        }

        private StackLayout HeaderMarcajesDia()
        {
            // Uses the same fixed Spanish short date as the empty-state layout, so this header
            // also shows the date of the day the page was built.
            var culture = new CultureInfo("ES");
            var dateLabel = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = DateTime.Today.Date.ToString("d", culture),
            };
                

                // The theme is read once, at construction. Light and Unspecified both give white
                // text and Dark gives the darkened color, and a theme change after that does not
                // recolor this label.
                if (Application.Current.RequestedTheme == OSAppTheme.Light ||
                    Application.Current.RequestedTheme == OSAppTheme.Unspecified  )
                {
                    dateLabel.TextColor = Color.White;
                }
                else
                    dateLabel.TextColor = Colors.DarkTextWhite.Darker();
            // The header background comes from HeaderGroupMarcajes, and the date label is its only
            // child.
            var stackDateHeader = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Colors.HeaderGroupMarcajes(),
                Padding = new Thickness(20, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { dateLabel }
            };

            return stackDateHeader;
        }
    }

}
