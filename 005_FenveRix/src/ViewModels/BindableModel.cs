using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace FenveRix.ViewModels
{
    /// <summary>
    /// Modelo que notifica los cambios de sus propiedades.
    /// </summary>
    public class BindableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Asigna el valor y notifica el cambio; un valor igual no notifica. validar: lo pide quien valida su modelo en cada cambio
        /// (RequestAnnotationPageVM), lo que ya hace TMBaseViewModel al notificar; notificar un valor igual lo haría sin fin.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null, bool validar = false)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, Expression<Func<T>> property, bool validar = false)
        {
            return SetProperty(ref field, value, ((MemberExpression)property.Body).Member.Name, validar);
        }
    }
}
