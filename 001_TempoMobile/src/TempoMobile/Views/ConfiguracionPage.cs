/*
 * Builds the general settings screen as a table with a shared-device switch and a wait-time
 * picker, both bound two-way to ConfiguracionPageVM on the binding context. Saving is a toolbar
 * item except on UWP, where an extra options section holds a save row. The table itself becomes
 * the page content, with no extra layout around it.
 */
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Core;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class ConfiguracionPage : BaseContentPage
    {
        private SMTableView _tableView;

        public ConfiguracionPage() : base()
        {
            InitToolbarItems();
            // InitTableView must precede the Add calls because they append to _tableView.Root.
            InitTableView();
            AddConfigurationSection();
            AddOptionsSection();
            Content = _tableView;
        }

        private void InitToolbarItems()
        {
            if (Device.RuntimePlatform != Device.UWP)
            {
                var saveToolbarItem = new ToolbarItem();
                saveToolbarItem.Text = TMSettings.Textos.GUARDAR;
                saveToolbarItem.SetBinding(MenuItem.CommandProperty, nameof(ViewModels.ConfiguracionPageVM.SaveCommand));
                this.ToolbarItems.Add(saveToolbarItem);
            }

        }

        private void InitTableView()
        {
            _tableView = new SMTableView()
            {
                Intent = TableIntent.Settings,
                Root = new TableRoot(""),
                BackgroundColor = ColorExtensions.BackGroundColor()
            };
        }

        private void AddConfigurationSection()
        {
            var configSection = new TableSection(TMSettings.Textos.CONFIGURACION);

            var onSharedDeviceSwitch = new SMLinearTextAndSwitchCell
            {
                MainLabel = TMSettings.Textos.DISPOSITIVO_COMPARTIDO
            };
            onSharedDeviceSwitch.SetBinding(SMLinearTextAndSwitchCell.IsToggledProperty, nameof(ViewModels.ConfiguracionPageVM.IsSharedDevice), BindingMode.TwoWay);
            // Each toggle updates IsSharedDevice and also runs IsSharedDeviceChangedCommand.
            onSharedDeviceSwitch.SetBinding(SMLinearTextAndSwitchCell.IsToggledChangedCommandProperty, nameof(ViewModels.ConfiguracionPageVM.IsSharedDeviceChangedCommand));

            var timePickerCell = new SMTimePickerCell
            {
                Text = TMSettings.Textos.TIEMPO_DE_ESPERA,
                Mode = TimePickerMode.LinearHorizontal
            };
            // TwoWay writes the chosen time back to Time.
            timePickerCell.SetBinding(SMTimePickerCell.TimeProperty, nameof(ViewModels.ConfiguracionPageVM.Time), BindingMode.TwoWay);
            // The picker's enabled state follows the same IsSharedDevice value as the switch, so
            // the wait time can be edited only while the shared-device switch is on.
            timePickerCell.SetBinding(SMTimePickerCell.TimePickerEnableProperty, nameof(ViewModels.ConfiguracionPageVM.IsSharedDevice), BindingMode.TwoWay);

            configSection.Add(onSharedDeviceSwitch);
            configSection.Add(timePickerCell);

            this._tableView.Root.Add(configSection);
        }

        private void AddOptionsSection()
        {
            // On non-UWP platforms no options section is added at all, so the table has a single
            // section.
            if (Device.RuntimePlatform == Device.UWP)
            {
                var optionsSection = new TableSection(TMSettings.Textos.OPCIONES);

                var saveTextCell = new SMTextCell
                {
                    Text = TMSettings.Textos.GUARDAR
                };
                saveTextCell.SetBinding(TextCell.CommandProperty, nameof(ViewModels.ConfiguracionPageVM.SaveCommand), BindingMode.TwoWay);

                optionsSection.Add(saveTextCell);

                this._tableView.Root.Add(optionsSection);
            }
        }

    }
}
