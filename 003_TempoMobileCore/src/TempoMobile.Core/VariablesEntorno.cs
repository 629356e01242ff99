/*
 * Holds one process-wide flag, VolverAtrasPermitido, in a lazily created single instance, so any
 * code reading Instance sees the value last set by any other.
 */
using TempoMobile.Core.Models;

namespace TempoMobile.Core
{
    public class VariablesEntorno
    {
        private static VariablesEntorno _variablesEntorno;
        private bool _volverAtrasPermitodo;

        // New Instance if variablesEntorno == null, else return variablesEntorno

        public static VariablesEntorno Instance
        {
            get
            {
                if (_variablesEntorno == null)
                {
                    _variablesEntorno = new VariablesEntorno();
                }
                return _variablesEntorno;
            }
        }

        private VariablesEntorno()
        {
        }

        /// <summary>
        /// Backed by _volverAtrasPermitodo, which starts false until something sets it.
        /// </summary>
        public bool VolverAtrasPermitido
        {
            get
            {
                return _volverAtrasPermitodo;
            }
            set
            {
                _volverAtrasPermitodo = value;
            }
        }
    }
}
