/*
 * Models one side-menu entry whose visibility is recomputed from settings on every read. Its
 * permissions are combined with And or Or against PermisosSettings, and an optional feature enum
 * must report Enabled for the current API version. Title comes from Textos through the text key
 * given at construction, and RecargarTitulo re-reads it. Setting ValueCounter also toggles
 * ValueCounterVisible.
 */
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Services.Interfaces;
using FenveRix.Bootstrapping;
using FenveRix.ViewModels;
using System;
using System.Collections.Generic;
using Autofac;
using TempoMobile.Enumerations;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Extensions;
using Xamarin.Forms;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.Helpers;

namespace TempoMobile.Models {
    public class SideMenuItem : SelectableViewModel {
        public readonly string Identificador;
        public readonly MenuItemConfiguracionPermisos ConfiguracionPermisos;

        private IRecursosService _recursosService;

        public string MenuTitle { get; set; }
        public ImageSource MenuIconSource { get; set; }
        public eMenuTM MenuTargetType { get; set; }

        public Enum FeatureToBeAvailable { get; private set; }

        public eOrientation Orientation { get; private set; }
        /// <summary>
        /// Evaluated fresh on each read, so it needs ConfiguracionPermisos with a non-null Permisos
        /// list, which only the parameterised constructors provide.
        /// </summary>
        public virtual bool Visible {
            get {
                // The starting value decides the empty case: And starts true, so an empty
                // permission list means allowed, and Or starts false, so an empty list means
                // hidden. Example: Or over settings [false, true] gives false || true = true,
                // while And over the same settings gives false.
                bool permisosActivos = ConfiguracionPermisos.LogicalOperation == eLogicalOperation.And;

                foreach (var permiso in ConfiguracionPermisos.Permisos) {
                    if (ConfiguracionPermisos.LogicalOperation == eLogicalOperation.And) {
                        permisosActivos =
                            permisosActivos
                            && PermisosSettings.GetPermisoValue(permiso.GetAttribute<KeySettingsAttribute>().Key);
                    } else {
                        permisosActivos =
                            permisosActivos
                            || PermisosSettings.GetPermisoValue(permiso.GetAttribute<KeySettingsAttribute>().Key);
                    }
                }

                // A null feature imposes no requirement; otherwise the feature's state for the
                // parsed API version must be Enabled. An unparsable version string makes new
                // Version throw.
                Version assemblyVersion = new Version(VersionSettings.ApiAssemblyVersion);

                bool featuresActivas = (FeatureToBeAvailable == null
                                        || (FeatureToBeAvailable != null
                                            && FeatureToBeAvailable.GetState(assemblyVersion) == WebClient.PCL.Enumerations.FeatureState.Enabled));

                return permisosActivos
                       && featuresActivas;
            }
        }

        /// <summary>
        /// Leaves ConfiguracionPermisos, the text key and Title unset, so Visible cannot be
        /// evaluated on an instance built this way.
        /// </summary>
        public SideMenuItem() {

        }

        public SideMenuItem(
            string identificador,
            string textoID,
            MenuItemConfiguracionPermisos configuracionPermisos,
            eOrientation orientation = eOrientation.Vertical,
            Enum featureToBeAvailableInMenu = null) {
            Identificador = identificador;
            ConfiguracionPermisos = configuracionPermisos;
            Orientation = orientation;
            FeatureToBeAvailable = featureToBeAvailableInMenu;

            _textoID = textoID;
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();

            Title = ObtenerTitulo();
        }

        /// <summary>
        /// Wraps a single permission in an And configuration, so the item is visible exactly when
        /// that permission's setting is true and any feature requirement holds.
        /// </summary>
        public SideMenuItem(
                    string identificador,
                    string textoID,
                    ePermisos permiso,
                    eOrientation orientation = eOrientation.Vertical,
                    Enum featureToBeAvailableInMenu = null)
                 : this(identificador, textoID, new MenuItemConfiguracionPermisos {
                     LogicalOperation = eLogicalOperation.And,
                     Permisos = new List<ePermisos> {
                        permiso
                    }
                 }, orientation, featureToBeAvailableInMenu) {

        }

        public void RecargarTitulo() {
            Title = ObtenerTitulo();
        }

        private string ObtenerTitulo() {
            return Textos.GetTextosSettingsValue(_textoID);
        }

        private string _textoID;
        private int valueCounter;
        public int ValueCounter
        {
            get => valueCounter; 
            // Setting the count also updates ValueCounterVisible: for example, 3 shows the badge,
            // while 0 or a negative count hides it.
            set
            {
                SetProperty(ref valueCounter, value);
                ValueCounterVisible = (valueCounter > 0);
            }
        }

        private bool valueCounterVisible;

        public bool ValueCounterVisible 
        {
            get => valueCounterVisible; 
            set => SetProperty(ref valueCounterVisible, value);
        }

    }

    public class MenuItemConfiguracionPermisos {
        public eLogicalOperation LogicalOperation { get; set; }
        public List<ePermisos> Permisos { get; set; }
    }
}
