/*
 * Strategy contract that maps an eMenuTM to a Page, returns vertical and horizontal SideMenuItem
 * sequences through out parameters, and answers CheckSinOpcionesMenu.
 */
using System.Collections.Generic;
using TempoMobile.Core.Enumerations;
using TempoMobile.Models;
using Xamarin.Forms;

namespace TempoMobile.Strategies
{
    public interface IMenuStrategy
    {
        Page GetPage(eMenuTM type);
        void BuildMenu(out IEnumerable<SideMenuItem> verticalOptions, out IEnumerable<SideMenuItem> horizontalOptions);
        bool CheckSinOpcionesMenu();
    }
}
