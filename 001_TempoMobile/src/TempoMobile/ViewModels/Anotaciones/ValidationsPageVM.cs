/*
 * Drives a page where the user approves or denies annotations, either one at a time or as a batch.
 * Single actions arrive as MessagingCenter messages from list cells while the page is visible.
 * Batch actions come from the approval and denial commands, which collect the ticked items of the
 * current tab. Both routes ask for a comment, clear earlier error marks and call the annotations
 * service; UpdateUI then either removes the validated items from AnnotationsPendientes or marks
 * them approved or denied in Annotations, leaving items the server rejected in place with their
 * error text. The tab index in _currentTabPage selects which of five collections the selection and
 * footer logic reads, and the pending validation count is recalculated after each successful
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using FenveRix.Extensions;
using TempoMobile.Core;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Models.Anotaciones;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class ValidationsPageVM : BaseValidationsPageVM<GetValidationsResponse>
    {
        /// <summary>
        /// Reports to the shared base page that this instance shows validations.
        /// </summary>
        protected override bool IsValidation => true;

        /// <summary>
        /// Backing field for FooterVisible. ChangeSelectionMode sets it true only while batch mode
        /// is on and the current tab (0 or 1) has at least one item.
        /// </summary>
        private bool footerVisible;

        /// <summary>
        /// True only for tabs 0 and 1, as set in ActionsOnChangeTabPage. The constructor starts it
        /// as true.
        /// </summary>
        private bool seleccionMasivoIsPossible;
        public bool SeleccionMasivoIsPossible
        {
            get
            {
                return seleccionMasivoIsPossible;
            }
            set
            {
                SetProperty(ref this.seleccionMasivoIsPossible, value, nameof(this.SeleccionMasivoIsPossible));
            }
        }


        private Command changeMasivoCommand;
        public Command ChangeMasivoCommand
        {
            get
            {
                // Created on first read, so every binding gets the same Command instance.
                return changeMasivoCommand ?? (changeMasivoCommand = new Command(ChangeSelectionMode));
            }
        }

        private Command approvalCommand;
        public Command ApprovalCommand
        {
            // Collects the ticked items of the current tab; with none ticked, no prompt or call
            // happens. Even a single ticked item goes through the batch path because massive is
            // passed as true.
            get { return approvalCommand ?? (approvalCommand = new Command(async () => 
            {
                var annotations = GetAnnotationsToValidate();

                if(annotations.Any())
                {
                    await ApproveAsync(annotations, true);
                }

                // Batch mode is switched off after every run, including when nothing was sent or
                // the prompt was cancelled. Switching it off also unticks every item in all lists.
                if(Massive)
                {
                    ChangeSelectionMode();
                }
            }));
            }
        }

        private Command denialCommand;
        public Command DenialCommand
        {
            get
            {
                // Same flow as the approval command, but it sends a denial.
                return denialCommand ?? (denialCommand = new Command(async () =>
                {
                    var annotations = GetAnnotationsToValidate();

                    if (annotations.Any())
                    {
                        await DenyAsync(annotations, true);
                    }

                    if (Massive)
                    {
                        ChangeSelectionMode();
                    }
                }));
            }
        }

        /// <summary>
        /// Bound visibility of the footer that holds the batch approve and deny actions.
        /// </summary>
        public bool FooterVisible
        {
            get { return footerVisible; }
            set
            {
                SetProperty(ref this.footerVisible, value, nameof(this.FooterVisible));
            }
        }

        /// <summary>
        /// Batch selection starts as allowed, and the pending validation count is recalculated when
        /// the page is created.
        /// </summary>
        public ValidationsPageVM()
        {
            this.SeleccionMasivoIsPossible = true;
            TempoMobileApp.CalculatePendingValidations();
        }

        /// <summary>
        /// Queries validations for the current user ID, filtered by state and search text, using
        /// the current paging Criteria.
        /// </summary>
        protected override async Task<GetValidationsResponse> GetListData(eAnnotationStateFilter stateToShow, string searchText)
        {
            return await this._annotationsService.GetValidations(TMSettings.UsuarioSettings.ID, stateToShow, searchText, this.Criteria);
        }

        public async override Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // Subscriptions exist only while the page is shown; OnDisappearingAsync removes them
            // again.
            SubscribeToMessages();
        }

        public async override Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            UnsubscribeToMessages();
        }

        /// <summary>
        /// Sets _skipRefreshData on Android and resets paging to page 1 when Criteria exists. It
        /// then reloads the current tab from a background task. The reload is not awaited, so this
        /// handler returns before the new data arrives.
        /// </summary>
        protected override void HandleOnResume(object sender, EventArgs e)
        {
            base.HandleOnResume(sender, e);
            if (Device.RuntimePlatform == "Android")
            {
                this._skipRefreshData = true;
            }
            if (this.Criteria != null)
            {
                this.Criteria.Page = 1;
            }
            Task.Run(async () =>
            {
                await this.CargarItems(this._currentTabPage, true);
            });
        }

        private void SubscribeToMessages()
        {
            // Removing any earlier subscription first keeps a repeated OnAppearing from
            // registering the same handlers a second time.
            UnsubscribeToMessages();
            // A single cell's approve or deny builds a one-item list and leaves massive false, so
            // ValidateAsync uses the single-annotation service call.
            MessagingCenter.Subscribe<ValidationCellModel>(this, "Approve", async (annotation) =>
            {
                await ApproveAsync(new List<AnnotationIdentifier>() { annotation.GetIdentifier() });
            });
            MessagingCenter.Subscribe<ValidationCellModel>(this, "Deny", async (annotation) =>
            {
                await DenyAsync(new List<AnnotationIdentifier>() { annotation.GetIdentifier() });

            });
            // Assigns the cell and then clears SelectedItem at once. Because of the reset, the
            // next message for the same cell is again a change of value.
            MessagingCenter.Subscribe<ValidationCellModel>(this, "SelectedItem", annotation =>
            {
                this.SelectedItem = annotation;
                this.SelectedItem = null;
            });
        }

        private void UnsubscribeToMessages()
        {
            MessagingCenter.Unsubscribe<ValidationCellModel>(this, "Approve");
            MessagingCenter.Unsubscribe<ValidationCellModel>(this, "Deny");
            MessagingCenter.Unsubscribe<ValidationCellModel>(this, "SelectedItem");
        }

        protected override void EstablecerTextosDeLaPantalla()
        {
            base.EstablecerTextosDeLaPantalla();
            // The title comes from the localised text table, after the base class has set its own
            // texts.
            this.Title = TMSettings.Textos.VALIDACION;
        }

        protected override void ActionsOnChangeTabPage(int tabbedpage)
        {
            // Any tab change leaves batch mode and hides the footer before the base handler runs.
            // Unlike ChangeSelectionMode, this assigns Massive directly, so the per-item checkbox
            // flags are not recomputed here.
            this.Massive = false;
            this.FooterVisible = false;
            // Batch selection is offered only on tabs 0 and 1, which map to Annotations and
            // AnnotationsPendientes.
            this.SeleccionMasivoIsPossible = (tabbedpage == 0 || tabbedpage == 1);
            base.ActionsOnChangeTabPage(tabbedpage);
        }

        /// <summary>
        /// A null cell does nothing. Movement annotations open MarcajesEdicionValidacionViewModel;
        /// every other type opens ValidationsDetailPageVM. Both pages receive callbacks into this
        /// page: ResetAction clears error marks, SetErrorAction marks this annotation, and
        /// UpdateUIList applies a validation response with no dialog and search false. With those
        /// arguments, an error response only shows an alert and does not reload the list.
        /// </summary>
        protected async override Task NavigateToSelectedAnnotation(ValidationCellModel anot)
        {
            if(anot == null)
            {
                return;
            }

            _skipRefreshData = true;
            if (anot.Type == eTipoAnotacion.Movimiento)
            {
                await this.Navigator.PushAsync<MarcajesEdicionValidacionViewModel>(vm =>
                {
                    vm.InitParameters(anot.Id, anot.InitialDate, anot.UsuarioId);
                    // The validation options and the pending flag both follow whether the
                    // annotation is still pending validation.
                    vm.ShowValidationOptions = anot.PendienteValidar;
                    vm.PendienteValidar = anot.PendienteValidar;
                    vm.CompleteName = anot.CompleteName;
                    vm.ErrorMessage = anot.ErrorMessage;
                    vm.ErrorMessageVisible = !string.IsNullOrEmpty(anot.ErrorMessage);
                    vm.ResetAction = () =>
                    {
                        ResetErrors();
                    };
                    vm.SetErrorAction = (error) =>
                    {
                        SetError(anot.Id, anot.Type, error);
                    };
                    // The identifier gets type Movimiento, which matches anot.Type in this branch.
                    // Passing massive as false means that if validation errors come back, only the
                    // first one is shown in an alert.
                    vm.UpdateUIList = async (response, tipoValidacion) =>
                    {
                        var annotation = new AnnotationIdentifier
                        {
                            Id = anot.Id,
                            Type = eTipoAnotacion.Movimiento
                        };
                        await UpdateUI(new List<AnnotationIdentifier> { annotation }, response, tipoValidacion, false, null, false);
                    };
                });
            }
            else
            {
                var identifier = new AnnotationIdentifier
                {
                    Id = anot.Id,
                    Type = anot.Type
                };

                await this.Navigator.PushAsync<ValidationsDetailPageVM>(async vm =>
                {
                    // InitAsync receives the annotation's application value cast to eAplicacion,
                    // plus the year of its initial date.
                    await vm.InitAsync(anot.Id, anot.Type, (eAplicacion)anot.Aplicacion, anot.InitialDate.Year);
                    vm.ShowValidationOptions = anot.PendienteValidar;
                    vm.ErrorMessage = anot.ErrorMessage;
                    vm.ErrorMessageVisible = !string.IsNullOrEmpty(anot.ErrorMessage);
                    vm.CompleteName = anot.CompleteName;
                    vm.ResetAction = () =>
                    {
                        ResetErrors();
                    };
                    vm.SetErrorAction = (error) =>
                    {
                        SetError(anot.Id, anot.Type, error);
                    };
                    vm.UpdateUIList = async (response, tipoValidacion) =>
                    {
                        await UpdateUI(new List<AnnotationIdentifier> { identifier }, response, tipoValidacion, false, null, false);
                    };
                });
            }
            // The selection is cleared after the push completes.
            this.SelectedItem = null;
        }

        /// <summary>
        /// Toggles Massive. The footer shows only when batch mode is now on and the current tab is
        /// 0 or 1 with at least one item; on tabs 2 to 4 it stays hidden. All five collections, not
        /// just the visible one, get their checkbox visibility updated, and the checkbox is visible
        /// only for items still pending validation. Turning batch mode off also unticks every item,
        /// so a later batch does not pick up stale selections.
        /// </summary>
        private void ChangeSelectionMode()
        {
            this.Massive = !this.Massive;

            var showFooter = false;
            if (this._currentTabPage == 0)
            {
                showFooter = this.Annotations.Any();
            }
            else if (this._currentTabPage == 1)
            {
                showFooter = this.AnnotationsPendientes.Any();
            }

            this.FooterVisible = this.Massive && showFooter;

            this.Annotations.ForEach(anot =>
            {
                anot.MassiveModeVisible = (this.Massive && anot.PendienteValidar);
                if (!this.Massive)
                {
                    anot.SelectedToValidate = false;
                }
            });

            this.AnnotationsPendientes.ForEach(anot =>
            {
                anot.MassiveModeVisible = (this.Massive && anot.PendienteValidar);
                if (!this.Massive)
                {
                    anot.SelectedToValidate = false;
                }
            });

            this.AnnotationsAprobadas.ForEach(anot =>
            {
                anot.MassiveModeVisible = (this.Massive && anot.PendienteValidar);
                if (!this.Massive)
                {
                    anot.SelectedToValidate = false;
                }
            });

            this.AnnotationsDenegadas.ForEach(anot =>
            {
                anot.MassiveModeVisible = (this.Massive && anot.PendienteValidar);
                if (!this.Massive)
                {
                    anot.SelectedToValidate = false;
                }
            });

            this.AnnotationsEliminadas.ForEach(anot =>
            {
                anot.MassiveModeVisible = (this.Massive && anot.PendienteValidar);
                if (!this.Massive)
                {
                    anot.SelectedToValidate = false;
                }
            });
        }

        /// <summary>
        /// Nothing happens if the comment prompt is cancelled. Earlier error marks are cleared only
        /// after OK is pressed, so cancelling keeps them visible.
        /// </summary>
        private async Task ApproveAsync(IEnumerable<AnnotationIdentifier> list, bool massive = false)
        {
            var result = await PromptComentarioAsync();
            if (result.Ok)
            {
                ResetErrors();
                await ValidateAsync(list, eTipoValidacion.Aprobacion, massive, result);
            }
        }

        private async Task DenyAsync(IEnumerable<AnnotationIdentifier> list, bool massive = false)
        {
            var result = await PromptComentarioAsync();
            if (result.Ok)
            {
                ResetErrors();
                await ValidateAsync(list, eTipoValidacion.Denegacion, massive, result);
            }
        }

        /// <summary>
        /// Shows a cancellable prompt for a free-text comment. result.Ok tells whether OK was
        /// pressed, and result.Value becomes the Comentario sent to the server.
        /// </summary>
        private async Task<PromptResult> PromptComentarioAsync()
        {
            var config = new PromptConfig
            {
                InputType = InputType.Name,
                IsCancellable = true,
                Message = TMSettings.Textos.COMENTARIO,
                OkText = TMSettings.Textos.ACEPTAR,
                CancelText = TMSettings.Textos.CANCELAR,
            };
            return await UserDialogs.Instance.PromptAsync(config);
        }

        /// <summary>
        /// Maps the ticked items of the current tab's collection to Id and Type pairs. Tabs 0 to 4
        /// correspond to Annotations, AnnotationsPendientes, AnnotationsAprobadas,
        /// AnnotationsDenegadas and AnnotationsEliminadas. Any other index yields an empty list, so
        /// the commands send nothing.
        /// </summary>
        private List<AnnotationIdentifier> GetAnnotationsToValidate()
        {
            var result = new List<AnnotationIdentifier>();
            switch (this._currentTabPage)
            {
                case 0:
                    result = this.Annotations.Where(anot => anot.SelectedToValidate).Select(anot => new AnnotationIdentifier
                    {
                        Id = anot.Id,
                        Type = anot.Type
                    }).ToList();
                    break;
                case 1:
                    result = this.AnnotationsPendientes.Where(anot => anot.SelectedToValidate).Select(anot => new AnnotationIdentifier
                    {
                        Id = anot.Id,
                        Type = anot.Type
                    }).ToList();
                    break;
                case 2:
                    result = this.AnnotationsAprobadas.Where(anot => anot.SelectedToValidate).Select(anot => new AnnotationIdentifier
                    {
                        Id = anot.Id,
                        Type = anot.Type
                    }).ToList();
                    break;
                case 3:
                    result = this.AnnotationsDenegadas.Where(anot => anot.SelectedToValidate).Select(anot => new AnnotationIdentifier
                    {
                        Id = anot.Id,
                        Type = anot.Type
                    }).ToList();
                    break;
                case 4:
                    result = this.AnnotationsEliminadas.Where(anot => anot.SelectedToValidate).Select(anot => new AnnotationIdentifier
                    {
                        Id = anot.Id,
                        Type = anot.Type
                    }).ToList();
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Keeps a loading dialog open for the whole call and disposes it when the using block
        /// ends. On success the response goes to UpdateUI. An API exception is sent to crash
        /// reporting and shown unless it is an unauthorized error. A connectivity failure shows
        /// either the server or the internet message. If none of these three cases applies, no
        /// message is shown.
        /// </summary>
        private async Task ValidateAsync(IEnumerable<AnnotationIdentifier> list, eTipoValidacion tipoValidacion, bool massive, PromptResult result)
        {
            using (var dialog = UserDialogs.Instance.Loading(string.Empty, null, null, true))
            {
                if (massive)
                {
                    // AutoMapper turns every identifier into a MassiveValidation, and all of them
                    // go in one request together with the shared comment and validation type.
                    var listToValidate = Mapper.Map<IEnumerable<MassiveValidation>>(list);
                    var massiveValidationModel = new MassiveValidationsRequestContent()
                    {
                        Comentario = result.Value,
                        TipoValidacion = tipoValidacion,
                        Validations = listToValidate
                    };
                    // The call runs through _webClientCaller, which returns Success,
                    // WebApiException and NoConnectivity flags instead of the raw result.
                    var resultWC = await this._webClientCaller.ExecuteAction(() => this._annotationsService.ValidateListAsync(TMSettings.UsuarioSettings.ID, massiveValidationModel));
                    if (resultWC.Success)
                    {
                        await UpdateUI(list, resultWC.Result, tipoValidacion, massive, dialog);
                    }
                    else if (resultWC.WebApiException != null)
                    {
                        CrashReport.Instance.Send(resultWC.WebApiException);
                        if (!resultWC.WebApiException.IsUnauthorized)
                        {
                            // The server's error message is preferred. When it is empty, the
                            // exception's own Message is used, and a null message becomes an empty
                            // string.
                            var message = string.IsNullOrEmpty(resultWC.WebApiException.Error?.message) ? resultWC.WebApiException.Message : resultWC.WebApiException.Error?.message;
                            var config = new AlertConfig
                            {
                                Message = message ?? string.Empty,
                                Title = TMSettings.Textos.ERROR,
                                OkText = TMSettings.Textos.ACEPTAR
                            };
                            ShowAlert(config);
                        }
                    }
                    else if (resultWC.NoConnectivity)
                    {
                        var config = new AlertConfig()
                        {
                            Message = resultWC.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        ShowAlert(config);
                    }
                }
                else
                {
                    // The single-annotation request takes only the first identifier of list. The
                    // one-item lists built by the message handlers match that.
                    var validationModel = new AnnotationValidation
                    {
                        Comentario = result.Value,
                        TipoValidacion = tipoValidacion,
                        Id = list.FirstOrDefault().Id,
                        TipoAnotacion = list.FirstOrDefault().Type
                    };
                    var resultWC = await this._webClientCaller.ExecuteAction(() => this._annotationsService.ValidateAsync(TMSettings.UsuarioSettings.ID, validationModel));
                    if (resultWC.Success)
                    {
                        await UpdateUI(list, resultWC.Result, tipoValidacion, massive, dialog);
                    }
                    else if (resultWC.WebApiException != null)
                    {
                        CrashReport.Instance.Send(resultWC.WebApiException);
                        if (!resultWC.WebApiException.IsUnauthorized)
                        {
                            var message = string.IsNullOrEmpty(resultWC.WebApiException.Error?.message) ? resultWC.WebApiException.Message : resultWC.WebApiException.Error?.message;
                            var config = new AlertConfig
                            {
                                Message = message ?? string.Empty,
                                Title = TMSettings.Textos.ERROR,
                                OkText = TMSettings.Textos.ACEPTAR
                            };
                            ShowAlert(config);
                        }
                    }
                    else if (resultWC.NoConnectivity)
                    {
                        var config = new AlertConfig()
                        {
                            Message = resultWC.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        ShowAlert(config);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a validation response to the lists. A top-level ErrorMessage closes the loading
        /// dialog so the alert is not hidden behind it, shows the alert, reloads through
        /// SearchAsync when search is true, and changes nothing else. Otherwise the code works on
        /// AnnotationsPendientes if it has items, else on Annotations. dialog is null when this is
        /// called from the detail pages.
        /// </summary>
        private async Task UpdateUI(IEnumerable<AnnotationIdentifier> list, ValidationResponse response, eTipoValidacion tipoValidacion, bool massive, IProgressDialog dialog, bool search = true)
        {
            if (!string.IsNullOrEmpty(response?.ErrorMessage))
            {
                if (dialog != null && dialog.IsShowing)
                {
                    dialog.Dispose();
                }
                
                ShowAlert(response.ErrorMessage, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                if (search)
                {
                    await SearchAsync();
                }
                return;
            }

            // In the pending list, matched items that came back with an error get its Mensaje and
            // stay; all others are removed. Example: approving A, B and C in a batch with one
            // error for B sets B's ErrorMessage, shows the batch error text formatted with 1, and
            // removes A and C.
            if (this.AnnotationsPendientes.Any())
            {
                // Items are matched to the sent identifiers by both Id and Type, because different
                // annotation types can share an Id.
                var removeList = AnnotationsPendientes.Where(val => list.Any(anot => anot.Id == val.Id && anot.Type == val.Type)).ToList();
                var validationsWithErrors = response?.ValidationErrors;
                if (validationsWithErrors != null && validationsWithErrors.Any())
                {
                    removeList.ForEach(anot =>
                    {
                        var error = validationsWithErrors.FirstOrDefault(val => val.Id == anot.Id && val.TipoAnotacion == anot.Type);
                        if (error != null)
                        {
                            anot.ErrorMessage = error.Mensaje;
                        }
                    });
                    if (massive)
                    {
                        // The format argument is the number of errors returned, not the number of
                        // items sent.
                        ShowAlert(string.Format(TMSettings.Textos.ERROR_VALIDACION_MASIVA, validationsWithErrors.Count()), TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                    }
                    else
                    {
                        ShowAlert(validationsWithErrors.FirstOrDefault().Mensaje, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                    }
                }

                // A null error list means every matched item succeeded and is removed.
                var result = removeList.Where(anot =>
                {
                    if (validationsWithErrors == null)
                    {
                        return true;
                    }
                    else
                    {
                        return validationsWithErrors.FirstOrDefault(val => val.Id == anot.Id && val.TipoAnotacion == anot.Type) == null;
                    }
                }).ToList();

                // Only successful items leave the pending list; failed ones stay so their error
                // text remains visible.
                AnnotationsPendientes.RemoveRange(result);
            }
            else if(this.Annotations.Any())
            {
                var removeList = this.Annotations.Where(val => list.Any(anot => anot.Id == val.Id && anot.Type == val.Type)).ToList();
                var validationsWithErrors = response?.ValidationErrors;
                if (validationsWithErrors != null && validationsWithErrors.Any())
                {
                    removeList.ForEach(anot =>
                    {
                        var error = validationsWithErrors.FirstOrDefault(val => val.Id == anot.Id && val.TipoAnotacion == anot.Type);
                        if (error != null)
                        {
                            anot.ErrorMessage = error.Mensaje;
                        }
                    });
                   if (!massive)
                    {
                        ShowAlert(validationsWithErrors.FirstOrDefault().Mensaje, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                    }
                }
                var result = removeList.Where(anot =>
                {
                    if (validationsWithErrors == null)
                    {
                        return true;
                    }
                    else
                    {
                        return validationsWithErrors.FirstOrDefault(val => val.Id == anot.Id && val.TipoAnotacion == anot.Type) == null;
                    }
                }).ToList();
                // Aprobacion maps to Aprobado; any other validation type maps to Denegado.
                var estadoEnum = tipoValidacion == eTipoValidacion.Aprobacion ? EstadoAnotacionETempo.Aprobado : EstadoAnotacionETempo.Denegado;

                foreach (var anot in result)
                {
                    anot.SetEstadoPendiente(estadoEnum.Id, false);
                    // Recomputed after the state change, so it reflects the item's updated
                    // PendienteValidar.
                    anot.MassiveModeVisible = (this.Massive && anot.PendienteValidar);
                }
            }

            // Reached after every response without a top-level error, even when nothing was
            // removed or changed.
            TempoMobileApp.CalculatePendingValidations();
        }

        /// <summary>
        /// Clears ErrorMessage on the same list UpdateUI works on: AnnotationsPendientes if it has
        /// items, else Annotations. When both are empty, nothing is touched.
        /// </summary>
        private void ResetErrors()
        {
            List<ValidationCellModel> anotations = null;
            if (AnnotationsPendientes.Any())
            {
                anotations = AnnotationsPendientes.Where(val => !string.IsNullOrEmpty(val.ErrorMessage)).ToList();
            }
            else if (this.Annotations.Any())
            {
                anotations = Annotations.Where(val => !string.IsNullOrEmpty(val.ErrorMessage)).ToList();

            }

            if (anotations != null && anotations.Any())
            {
                anotations.ForEach(anot =>
                {
                    anot.ErrorMessage = null;
                });
            }
        }

        /// <summary>
        /// Keeps at most one marked error: it clears every existing message in the chosen list,
        /// then writes error on the first item whose Id and Type match. The list is chosen by the
        /// same rule as in ResetErrors.
        /// </summary>
        private void SetError(int id, eTipoAnotacion tipoAnotacion, string error)
        {
            if (AnnotationsPendientes.Any())
            {
                var anotations = AnnotationsPendientes.Where(val => !string.IsNullOrEmpty(val.ErrorMessage)).ToList();
                if (anotations != null && anotations.Any())
                {
                    anotations.ForEach(anot =>
                    {
                        anot.ErrorMessage = null;
                    });
                }
                AnnotationsPendientes.FirstOrDefault(anot => anot.Id == id && anot.Type == tipoAnotacion).ErrorMessage = error;
            }
            else if (this.Annotations.Any())
            {
                var anotations = Annotations.Where(val => !string.IsNullOrEmpty(val.ErrorMessage)).ToList();
                if (anotations != null && anotations.Any())
                {
                    anotations.ForEach(anot =>
                    {
                        anot.ErrorMessage = null;
                    });
                }

                this.Annotations.FirstOrDefault(anot => anot.Id == id && anot.Type == tipoAnotacion).ErrorMessage = error;
            }
        }
    }
}
