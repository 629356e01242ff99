using System.Collections.Generic;

namespace TempoMobile.ViewModels.Base
{
    public abstract class BaseViewModelWithValidation : TMBaseViewModel, IValidateViewModel
    {
        private bool _isValid;
        /// <summary>
        /// El modelo es válido si todos sus campos son correctos
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { SetProperty(ref _isValid, value); }
        }

        private List<string> _errors;
        /// <summary>
        /// Lista de errores del modelo 
        /// </summary>
        public List<string> Errors
        {
            // A null assigned through the setter is replaced by a new empty list on the next read.
            get {
                if (_errors == null)
                {
                    _errors = new List<string>();
                }
                return _errors;
            }
            set { _errors = value; }
        }

        public abstract void Validate();

        public BaseViewModelWithValidation() : this(null, true) { }
        public BaseViewModelWithValidation(string titulo) : this(titulo, true) { }
        public BaseViewModelWithValidation(bool requestBaseDataToServerOnNavigation) : this(null, requestBaseDataToServerOnNavigation) { }
        public BaseViewModelWithValidation(bool requestBaseDataToServerOnNavigation,
                                            bool requestBaseDataToServerOnResume) : this(null, requestBaseDataToServerOnNavigation, requestBaseDataToServerOnResume) { }

        public BaseViewModelWithValidation(string titulo, bool requestBaseDataToServerOnNavigation) : this(titulo, requestBaseDataToServerOnNavigation, true) { }

        /// <summary>
        /// multipleSubmit: valida el modelo en cada cambio (con false, sólo al crearlo). Esta base no pide permisos del dispositivo: checkForDevicePermissions lo hace la página.
        /// </summary>
        public BaseViewModelWithValidation(bool multipleSubmit, bool checkForDevicePermissions, string titulo = null) : this(titulo, true)
        {
            // Validate has already run once in the chained constructor. Clearing ValidateModel
            // here only stops validation on later property changes.
            if (!multipleSubmit)
                base.ValidateModel = null;
        }

        public BaseViewModelWithValidation(string titulo, bool requestBaseDataToServerOnNavigation, bool requestBaseDataToServerOnResume)
            : base(titulo, requestBaseDataToServerOnNavigation, requestBaseDataToServerOnResume)
        {
            // Assigned before the first Validate, so a property set inside Validate can call it
            // again through OnPropertyChanged.
            base.ValidateModel = Validate;
            //force refresh first time
            Validate();
        }
    }
}
