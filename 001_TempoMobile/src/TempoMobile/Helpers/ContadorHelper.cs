/*
 * Turns a signed minute count, or in one format an hhmm-style number, into display text for the
 * chosen eFormatoHorario. Each branch builds whole hours by integer division and a padded fraction
 * from the remainder's absolute value, then adds a minus sign when the hours part cannot carry it.
 */
using System;

using Xamarin.Forms;

using TempoMobile.Core;

using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.Helpers
{
    public static class ContadorHelper
    {
        /// <summary>
        /// An eFormatoHorario value not handled below yields the empty string.
        /// </summary>
        public static string MinutosToStringFormateado(int valor, eFormatoHorario formato)
        {
            string strDevolver = string.Empty;

            if (formato == eFormatoHorario.HorasMinuto)
            {
                //horas / minutos 2 dígitos ==> HORAS:MINUTOS (Ej: 1:30)

                strDevolver = Convert.ToString(valor / 60) + ":" + Convert.ToString(Math.Abs(valor % 60)).PadLeft(2, '0');

                // C# division truncates toward zero, so -30 gives 0 hours and "0:30", and the sign
                // is added back here; -90 already reads "-1:30".
                if (valor < 0 && (valor / 60) == 0)
                {
                    strDevolver = "-" + strDevolver;
                }
            }
            else if (formato == eFormatoHorario.HorasDecimal)
            {
                //horas / minutos 2 dígitos ==> HORAS.MINUTOS (Ej: 1.50)

                strDevolver = Convert.ToString(valor / 60) + "." + Convert.ToString((Math.Round(Math.Round(Math.Round((double)((Math.Abs(valor) % 60) * 10.0 / 6.0), 2), 1)))).PadLeft(2, '0');

                // The fraction is hundredths of an hour: 45 minutes become 75, so 105 gives
                // "1.75"; 5 minutes go 8.33, 8.3, 8 and pad to "0.08".
                if (valor < 0 && (valor / 60) == 0)
                {
                    strDevolver = "-" + strDevolver;
                }
            }
            else if (formato == eFormatoHorario.HorasMinutos2Dig_FormatoDecimal_hhdmm_HoraCompleta)
            {
                //horas / minutos 2 dígitos ==> HORAS.MINUTOS (Ej: 1.50)

                strDevolver = Convert.ToString(valor / 100) + "." + Convert.ToString(Math.Abs(valor % 100)).PadLeft(2, '0');

                // Here valor is read as hours times 100 plus minutes, so 130 gives "1.30" and -30
                // gives "-0.30".
                if (valor < 0 && (valor / 100) == 0)
                {
                    strDevolver = "-" + strDevolver;
                }
            }
            else if (formato == eFormatoHorario.DecimalHorasMinutos_hhmm_HoraCompleta)
            {
                //Decimales HHMM completa

                strDevolver = Convert.ToString(valor);
            }
            else if (formato == eFormatoHorario.HorasMinutos2Dig_FormatoDecimalConMilesimas_hhdmmm_HoraCompleta)
            {
                //Decimales horas/minutos - milesimas (HH.MM.MMM)

                strDevolver = Convert.ToString(valor / 60) + "." + Convert.ToString(Math.Abs(valor % 60 * 1000 / 60)).PadLeft(3, '0');

                // The fraction is thousandths of an hour, truncated: 90 gives "1.500" and 61 gives
                // "1.016".
                if (valor < 0 && (valor / 60) == 0)
                {
                    strDevolver = "-" + strDevolver;
                }
            }

            return strDevolver;
        }
    }
}
