/*
 * Builds the external settings screen in code as a table with three sections: server address and
 * log sending, reset options, and app and server versions. A tappable privacy policy line follows
 * the table, and each cell binds to ConfiguracionExternaPageVM on the page's binding context.
 * Captions are read from TMSettings.Textos once, at construction. Saving is a toolbar item on
 * every platform except UWP, where it becomes a row in the options section instead. The
 * constructor's order matters, because the table must exist before any section is appended to its
 * root.
 */
using FenveRix.Controls;
using FenveRix.Views;
using TempoMobile.Core;
using TempoMobile.Styles;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class ConfiguracionExternaPage : BaseContentPage
    {
        /// <summary>
        /// Created by InitTableView and filled by the three Add methods; it stays null until
        /// InitTableView runs.
        /// </summary>
        private SMTableView _tableView;

        public ConfiguracionExternaPage() : base()
        {
            InitToolbarItems();
            // Must run before the Add calls, which dereference _tableView.Root and would throw
            // NullReferenceException otherwise. Sections appear in the order they are added.
            InitTableView();
            AddConfigurationSection();
            AddOptionsSection();
            AddVersionsSection();

            var privacyPolicyLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.GetMainColor(),
                Text = string.IsNullOrEmpty(TMSettings.Textos.POLITICA_PRIVACIDAD) ? "Política de privacidad" : TMSettings.Textos.POLITICA_PRIVACIDAD
            };

            var privacyPolicyStack = new StackLayout
            {
                Children =
                {
                    privacyPolicyLabel
                },
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.End
            };

            var privacyPolicyTap = new TapGestureRecognizer();
            // Bound by a string literal rather than nameof, so a renamed view-model command is not
            // caught at compile time and the tap then runs nothing.
            privacyPolicyTap.SetBinding(TapGestureRecognizer.CommandProperty, "PrivacyPolicyCommand");
            privacyPolicyStack.GestureRecognizers.Add(privacyPolicyTap);

            var content = new StackLayout
            {
                Margin = new Thickness(0,0,0,30),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _tableView,
                    privacyPolicyStack
                }
            };

            Content = content;

        }

        private void InitToolbarItems()
        {
            // Non-UWP platforms get the save action here and UWP gets the equivalent SMTextCell in
            // AddOptionsSection, so each platform shows one save control.
            if (Device.RuntimePlatform != Device.UWP)
            {
                var saveToolbarItem = new ToolbarItem();
                saveToolbarItem.Text = TMSettings.Textos.GUARDAR;
                saveToolbarItem.SetBinding(MenuItem.CommandProperty, nameof(ViewModels.ConfiguracionExternaPageVM.SaveCommand));

                if (Device.RuntimePlatform == Device.UWP)
                {
                    saveToolbarItem.Icon = "ic_toolbar_save.png";
                }

                this.ToolbarItems.Add(saveToolbarItem);
            }

        }

        private void InitTableView()
        {
            _tableView = new SMTableView()
            {
                Intent = TableIntent.Settings,
                Root = new TableRoot(""),
                BackgroundColor = Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified ? TempoMobile.Styles.Colors.White : TempoMobile.Styles.Colors.DarkBlack                    
            };
        }

        private void AddConfigurationSection()
        {
            var configSection = new TableSection(TMSettings.Textos.CONFIGURACION);
            var serverInput = new SMEntryCell
            {
                Label = TMSettings.Textos.SERVIDOR,
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Url,
                LabelColor = FenveRix.Extensions.ColorExtensions.TextColor()
            };
            // TwoWay pushes every edit into WebApiServer as it is typed; the Url keyboard only
            // changes the on-screen layout.
            serverInput.SetBinding(EntryCell.TextProperty, nameof(ViewModels.ConfiguracionExternaPageVM.WebApiServer), BindingMode.TwoWay);

            var activaLogs = new SMLinearTextAndSwitchCell
            {
                MainLabel = TMSettings.Textos.HABILITAR_ENVIO_LOGS
            };
            activaLogs.SetBinding(SMLinearTextAndSwitchCell.IsToggledProperty, nameof(ViewModels.ConfiguracionExternaPageVM.EnvioLogsHabilitado), BindingMode.TwoWay);
            // The switch state is bound TwoWay, and a separate command also fires on each toggle,
            // so the view model gets both the new value and a notification.
            activaLogs.SetBinding(SMLinearTextAndSwitchCell.IsToggledChangedCommandProperty, nameof(ViewModels.ConfiguracionExternaPageVM.HabilitarEnvioLogsChangedCommand));


            configSection.Add(serverInput);
            configSection.Add(activaLogs);

            _tableView.Root.Add(configSection);
        }

        private void AddOptionsSection()
        {
            var optionsSection = new TableSection(TMSettings.Textos.OPCIONES);

            var resetValuesCell = new SMTextCell
            {
                Text = TMSettings.Textos.REINICIAR_VALORES
            };
            resetValuesCell.SetBinding(TextCell.CommandProperty, nameof(ViewModels.ConfiguracionExternaPageVM.ResetValuesCommand), BindingMode.TwoWay);
            resetValuesCell.TextColor = FenveRix.Extensions.ColorExtensions.TextColorGrayDarker();
            optionsSection.Add(resetValuesCell);
            // Matches the platform check in InitToolbarItems: only on UWP is saving offered as a
            // table row.
            if (Device.RuntimePlatform == Device.UWP)
            {
                var saveTextCell = new SMTextCell
                {
                    Text = TMSettings.Textos.GUARDAR
                };
                saveTextCell.SetBinding(TextCell.CommandProperty, nameof(ViewModels.ConfiguracionExternaPageVM.SaveCommand), BindingMode.TwoWay);
                optionsSection.Add(saveTextCell);
            }
           
            _tableView.Root.Add(optionsSection);

        }

        private void AddVersionsSection()
        {
            var optionsSection = new TableSection(TMSettings.Textos.INFORMACION);

            var appVersionCell = new SMLinearTextCell
            {
                MainLabel = TMSettings.Textos.VERSION_APP
            };
            appVersionCell.SetBinding(SMLinearTextCell.SecondaryLabelProperty, nameof(ViewModels.ConfiguracionExternaPageVM.AppVersion));
            // These rows only display text bound from the view model and carry no command, so
            // their disclosure indicator is hidden.
            appVersionCell.HideDisclosure();

            var serverVersionCell = new SMLinearTextCell
            {
                MainLabel = TMSettings.Textos.VERSION_SERVIDOR
            };
            serverVersionCell.SetBinding(SMLinearTextCell.SecondaryLabelProperty, nameof(ViewModels.ConfiguracionExternaPageVM.ServerVersion));
            serverVersionCell.HideDisclosure();

            optionsSection.Add(appVersionCell);
            optionsSection.Add(serverVersionCell);

            _tableView.Root.Add(optionsSection);

        }

    }
}
