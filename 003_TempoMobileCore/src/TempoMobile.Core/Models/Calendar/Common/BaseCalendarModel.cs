/*
 * Empty bindable base from which calendar models such as DayEventModel derive.
 */
using FenveRix.ViewModels;

namespace TempoMobile.Core.Models.Calendar.Common
{
	public class BaseCalendarModel : BindableModel
    {
	}
}
