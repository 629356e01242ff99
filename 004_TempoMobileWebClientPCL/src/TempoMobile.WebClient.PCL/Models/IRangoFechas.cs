/*
 * Describes a date range whose end may be null, and an extension that adds integer start and end
 * hours and offsets.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
	public interface IRangoFechas
	{
        DateTime FechaInicio { get; }

        DateTime? FechaFin { get; }
	}

    public interface IRangoFechasConOffset : IRangoFechas
    {
        int HoraInicio { get; }

        int HoraFin { get; }

        int OffsetInicio { get; }

        int OffsetFin { get; }
    }
}
