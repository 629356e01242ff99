using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using TempoMobile.Core.Attributes;

namespace TempoMobile.ViewModels.Base
{
    /// <summary>
    /// Same snapshot-and-compare dirty tracking as the other base, but the handler is attached on
    /// every appearance and detached on every disappearance, with no way to keep it across pages.
    /// </summary>
    public abstract class UpdatableBaseViewModel<T> : BaseViewModelWithValidation where T : class
    {
        private TypeInfo _typeinfo;
        /// <summary>
        /// Null until SetOriginalDataModel runs, and MonitorDirty does nothing while it is null, so
        /// there is no dirty reset or MonitorDirtyFinished call before the first snapshot.
        /// </summary>
        protected Dictionary<string, object> OriginalData { get; private set; }
        /// <summary>
        /// Indica si el modelo ha sido cambiado
        /// </summary>
        public bool ModelIsDirty;

        /// <summary>
        /// Indica si la monitorización del modelo ha sido activada
        /// </summary>
        protected bool MonitorDirtyActivate { get; private set; }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="pMonitorDirtyActivate">Indica si la monitorización de cambios está activa</param>
        public UpdatableBaseViewModel(bool pMonitorDirtyActivate)
           : base()
        {
            _typeinfo = typeof(T).GetTypeInfo();
            MonitorDirtyActivate = pMonitorDirtyActivate;
            ModelIsDirty = false;

        }

        /// <summary>
        /// Establece los datos iniciales que tendrá el modelo
        /// </summary>
        /// <param name="model">objeto a comparar</param>
        protected void SetOriginalDataModel(T model)
        {
            if (MonitorDirtyActivate)
            {
                OriginalData = new Dictionary<string, object>();

                // Only properties declared on T itself are scanned; inherited ones are never
                // tracked.
                foreach (var item in _typeinfo.DeclaredProperties)
                {
                    //revisamos si es un campo monitorizable
                    if (IsMonitorinDirtyProperty(item))
                    {
                        var value = item.GetValue(model);
                        //añadimso el valor al diccionario
                        OriginalData.Add(item.Name, value);
                    }
                }
                ModelIsDirty = false;
            }
            else
                throw new Exception("'OriginalDataModel' solo se puede establecer cuando el modo de monitorización de cambios (MonitorDirtyActivate) ha sido activado al construir la clase. ");
        }

        /// <summary>
        /// Se llama cuando se ha acabado de revisar los cambios en las propiedaddes del modelo
        /// </summary>
        protected virtual void MonitorDirtyFinished() { }

        /// <summary>
        /// Indica si la propiedad es una propiedad que se monitoriza
        /// segun si tiene el atributo 'MonitorDirtAttribute'
        /// </summary>
        /// <param name="property">Propiedad a testear</param>
        /// <returns></returns>
        private bool IsMonitorinDirtyProperty(PropertyInfo property)
        {
            bool isMonitorinDirtyProperty = false;

            foreach (var item in property.GetCustomAttributes())
            {
                // If several MonitorDirtyAttribute instances are present the last one wins; a
                // property without one is not monitored.
                if (item is MonitorDirtyAttribute)
                    isMonitorinDirtyProperty = ((MonitorDirtyAttribute)item).Monitor;
            }

            return isMonitorinDirtyProperty;
        }

        private void MonitorDirty(object sender)
        {
            if (MonitorDirtyActivate && OriginalData != null)
            {
                foreach (var item in _typeinfo.DeclaredProperties)
                {
                    if (OriginalData.ContainsKey(item.Name))
                    {
                        object oldValue = OriginalData[item.Name];
                        object newValue = item.GetValue(sender);

                        //comparamos los valores
                        if (oldValue != null || newValue != null)
                        {
                            //como solo hay que revisar campos tipo string o objetos
                            //comparamos los objetos equals o sino

                            if ((oldValue == null && newValue != null) ||
                                (oldValue != null && newValue == null) ||
                                !oldValue.Equals(newValue))
                            {
                                //algo cambiado !
                                ModelIsDirty = true;
                                MonitorDirtyFinished();
                                return;
                            }
                        }
                    }
                }
                // Reached only when every tracked value matches, so undoing an edit clears the
                // flag.
                ModelIsDirty = false;
                MonitorDirtyFinished();
            }
        }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // Paired with the removal in OnDisappearingAsync; a second appearance without a
            // disappearance in between would attach the handler twice.
            PropertyChanged += HandlePropertyChanged;
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            PropertyChanged -= HandlePropertyChanged;
        }

        public void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MonitorDirty(sender);
        }
    }
}
