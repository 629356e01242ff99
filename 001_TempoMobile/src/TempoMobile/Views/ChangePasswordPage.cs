/*
 * Builds the change-password screen in code: a save toolbar item and two labelled password
 * entries. Every text, placeholder and command is bound by name to ChangePasswordPageVM properties
 * on the page's binding context. Typed passwords flow back through two-way bindings, and the save
 * action is left entirely to the bound SaveCommand.
 */
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Controls;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class ChangePasswordPage : BaseContentPage
    {
        public ChangePasswordPage()
        {
            var saveToolbarItem = new ToolbarItem();
            // Paths come from nameof, so a renamed view-model property breaks the build instead of
            // silently failing the binding at runtime.
            saveToolbarItem.SetBinding(MenuItem.TextProperty, nameof(ViewModels.ChangePasswordPageVM.SaveLabel));
            saveToolbarItem.Icon = "ic_toolbar_save.png";
            // Tapping the item runs SaveCommand; the page itself does no checking of the two
            // entries.
            saveToolbarItem.SetBinding(MenuItem.CommandProperty, nameof(ViewModels.ChangePasswordPageVM.SaveCommand));

            this.ToolbarItems.Add(saveToolbarItem);

            var newPasswordLabel = new Label()
            {
                TextColor = ColorExtensions.TextColorGrayDarker(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // The same view-model text serves as both the label above the entry and the entry's
            // placeholder.
            newPasswordLabel.SetBinding(Label.TextProperty, nameof(ViewModels.ChangePasswordPageVM.LabelNewPassword));

            var newPasswordEntry = new SMEntry()
            {
                HasBorder = true,
                TextColor = ColorExtensions.TextColorGrayDarker(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                PlaceholderTextColor = Color.Gray.Lighter(),
                IsPassword = true
            };
            // TwoWay sends every edit back to NewPassword; IsPassword only masks the characters on
            // screen.
            newPasswordEntry.SetBinding(Entry.TextProperty, nameof(ViewModels.ChangePasswordPageVM.NewPassword), BindingMode.TwoWay);
            newPasswordEntry.SetBinding(Entry.PlaceholderProperty, nameof(ViewModels.ChangePasswordPageVM.LabelNewPassword));

            var confirmNewPasswordLabel = new Label()
            {
                TextColor = ColorExtensions.TextColorGrayDarker(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            confirmNewPasswordLabel.SetBinding(Label.TextProperty, nameof(ViewModels.ChangePasswordPageVM.LabelNewPasswordConfirmation));

            var confirmNewPasswordEntry = new SMEntry()
            {
                HasBorder = true,
                TextColor = ColorExtensions.TextColorGrayDarker(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                PlaceholderTextColor = Color.Gray.Lighter(),
                IsPassword = true
            };
            // Bound to a different property from the first entry, so the view model receives both
            // typed values side by side.
            confirmNewPasswordEntry.SetBinding(Entry.TextProperty, nameof(ViewModels.ChangePasswordPageVM.NewPasswordConfirmation), BindingMode.TwoWay);
            confirmNewPasswordEntry.SetBinding(Entry.PlaceholderProperty, nameof(ViewModels.ChangePasswordPageVM.LabelNewPasswordConfirmation));

            var content = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ColorExtensions.BackGroundColor(),
                Padding = new Thickness(20),
                Spacing = 15.ToPlatformUnits(),
                Children =
                {
                    new StackLayout()
                    {
                        // Each label is grouped with its entry in an inner stack, while the outer
                        // stack's spacing separates the two pairs.
                        Children =
                        {
                            newPasswordLabel,
                            newPasswordEntry
                        }
                    },

                    new StackLayout()
                    {
                        Children =
                        {
                            confirmNewPasswordLabel,
                            confirmNewPasswordEntry
                        }
                    }
                }
            };


            // Everything sits in one StackLayout, which does not scroll.
            Content = content;

        }
    }
}
