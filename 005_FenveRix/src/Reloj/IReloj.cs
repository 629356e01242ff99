/*
 * Contract of a clock started at a given time, stoppable, that notifies changes of Valor.
 */
using System;
using System.ComponentModel;

namespace FenveRix.Reloj
{
    public interface IReloj : INotifyPropertyChanged
    {
        DateTime Valor { get; }

        void Iniciar(DateTime valor);

        void Detener();
    }
}
