/*
 * A tabbed page that splits people into two tabs, pending first and confirmed second, each a
 * ContentPage holding a PersonasPresentesListView. The page title and CurrentPageChangedCommand
 * are bound to the view model, and the tab titles come from PendingPeopleTabLabel and
 * ConfirmedPeopleTabLabel.
 */
using FenveRix.Controls;
using Xamarin.Forms;
using TempoMobile.Models;
using TempoMobile.ViewModels.PersonasPresentes;
using TempoMobile.Styles;
using TempoMobile.Controls;
using FenveRix.Messaging;
using FenveRix.Extensions;
using TempoMobile.Core;

namespace TempoMobile.Views.PersonasPresentes
{
    public class PersonasPresentesPage : ExtendedTabbedPage
    {
        public PersonasPresentesPage()
        {
            this.SetBinding(TitleProperty, "Title");
            this.SetBinding(CurrentPageChangedCommandProperty, "CurrentPageChangedCommand");

            // The two list views differ only in the collection path (PresentPeople or
            // ConfirmedPeople), the active-flag path and the list type; the empty text, image name
            // and Total path are shared.
            PersonasPresentesListView personasPendientesList = new PersonasPresentesListView(
                 ListViewCachingStrategy.RecycleElement,
                 "PresentPeople", "SinPersonas",
                 "personas_presentes",
                 "IsActivePresentPeople", "Total",
                 PersonaPresenteListViewType.Pendiente);
            PersonasPresentesListView personasConfirmadasList = new PersonasPresentesListView(
                                ListViewCachingStrategy.RecycleElement,
                "ConfirmedPeople", "SinPersonas",
                 "personas_presentes",
                 "IsActiveConfirmedPersons", "Total",
                 PersonaPresenteListViewType.Confirmado);
            ContentPage pendientesPage = new ContentPage
            {
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { personasPendientesList }
                },
                Icon = "to_be_confirmed.png"
            };
            // The tab pages have no BindingContext of their own, so these title bindings resolve
            // through the context inherited from the tabbed page.
            pendientesPage.SetBinding(TitleProperty, "PendingPeopleTabLabel");
            ContentPage confirmadosPage = new ContentPage
            {
                Content = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { personasConfirmadasList }
                },
                Icon = "confirmed.png"
            };
            confirmadosPage.SetBinding(TitleProperty, "ConfirmedPeopleTabLabel");
            // The order in which the pages are added sets the tab order: pending, then confirmed.
            Children.Add(pendientesPage);
            Children.Add(confirmadosPage);
        }

    }
}
