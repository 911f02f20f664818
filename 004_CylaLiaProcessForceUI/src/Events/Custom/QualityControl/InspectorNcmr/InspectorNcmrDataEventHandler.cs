/*
 * Handles the SAP Business One data events (add, update, delete and load) for forms of type
 * DORBEFEN_InsNcmr, each time building an IInspectorNcmr document from the factory and loading it
 * from the current form. Before-events let that document check or fill the form, and they cancel
 * the action through SetBubbleEvent with a translated message when the document refuses or an
 * exception is thrown. The update pair shares state: OnFormDataUpdateBefore keeps the form and
 * document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter writes the document back
 * and releases the form, so the two must run in that order. After an add and before a delete,
 * seven user data sources on the form are blanked. COM objects taken from the form are released
 * through Memory.ReleaseComObject once a handler is done with them, except the form kept for the
 * update pair.
 */
#region using

using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    [Log]
    internal partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. LoadToFormBeforeAdd on the document read from the
        /// form fills or checks the form, and a false result cancels the add with the document's
        /// ErrorDescription in the translated AddError message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it.
                // The finally block unfreezes it even on failure or cancel.
                currentForm.Freeze(true);
                IInspectorNcmr udoDocument = (IInspectorNcmr) API.Core.Factory.UdoFactoryClass
                    .CreateDocument("",
                                    ObjectTypes.
                                    InspectorNcmr);
                ((API.Core.UIUDOBean) udoDocument).LoadFromForm(currentForm, true);
                // now fill 
                if (
                    !(
                        (API.Core.UIUDOBean) udoDocument)
                    .LoadToFormBeforeAdd(currentForm))
                    SetBubbleEvent(false,
                                   Translation.
                                       GetTranslatedMessage(
                                                            "DORBEFEN_ProcessForceForm_AddError",
                                                            udoDocument.
                                                                ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, showing the exception message, and is
                // registered with ExceptionHandler.
                SetBubbleEvent(false,
                               Translation.
                                   GetTranslatedMessage(
                                                        "DORBEFEN_ProcessForceForm_AddError",
                                                        ex.
                                                            Message));
                ExceptionHandler.
                    RegisterError(ex.
                                      Message,
                                  true, ex);
            }
            finally
            {
                // The form object came from businessObjectInfo and is released here, so it must
                // not be used after this method.
                currentForm.Freeze(false);
                Memory.
                    ReleaseComObject(
                                     currentForm);
            }
        }

        /// <summary>
        /// Runs after a record was added and blanks the seven user data sources, so their values do
        /// not stay on the form after the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            DataSources dataSources = tempForm.DataSources;
            UserDataSources uds = dataSources.UserDataSources;
            try
            {
                uds.Item("InEmpFrDs").ValueEx = "";
                uds.Item("InEmpScDs").ValueEx = "";
                uds.Item("InEmpLsDs").ValueEx = "";
                uds.Item("InGrCodDs").ValueEx = "";
                uds.Item("InGrNamDs").ValueEx = "";
                uds.Item("InGrRmkDs").ValueEx = "";
                uds.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                // The add has already happened here, so errors are only shown on the status bar
                // and logged; nothing is cancelled.
                StatusBarTools.
                    DisplayErrorMessage(
                                        "DORBEFEN_ProcessForceForm_AddError",
                                        ex.
                                            Message);
                ExceptionHandler.
                    RegisterError(ex.
                                      Message,
                                  true, ex);
            }
            finally
            {
                // Released in reverse order of how they were obtained: user data sources, then
                // data sources, then the form.
                Memory.
                    ReleaseComObject(
                                     uds);
                Memory.
                    ReleaseComObject(
                                     dataSources);
                Memory.
                    ReleaseComObject(
                                     tempForm);
            }
        }

        /// <summary>
        /// Runs before an existing record is saved. LoadToFormBeforeUpdate on the document decides
        /// whether the update may go on, and a false result cancels it with the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields instead of locals so that OnFormDataUpdateAfter can
                // reuse the same form and document. For that reason the form is released here only
                // when the update is cancelled.
                tempForm =
                    businessObjectInfo.CurrentForm;
                // A fresh document is created on every update and stays in tempUdo until
                // OnFormDataUpdateAfter reads it.
                tempUdo =
                    (IInspectorNcmr) API.Core.Factory.UdoFactoryClass
                        .CreateDocument("",
                                        ObjectTypes.
                                        InspectorNcmr);
                ((API.Core.UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
                if (
                    !(
                        (API.Core.UIUDOBean) tempUdo)
                    .LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                                   Translation.
                                       GetTranslatedMessage(
                                                            "DORBEFEN_ProcessForceForm_UpdateError",
                                                            tempUdo.
                                                                ErrorDescription));
                    Memory.
                        ReleaseComObject(
                                         tempForm);
                    // Clearing the field marks that no form is held any more.
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false,
                               Translation.
                                   GetTranslatedMessage(
                                                        "DORBEFEN_ProcessForceForm_UpdateError",
                                                        ex.
                                                            Message));
                ExceptionHandler.
                    RegisterError(ex.
                                      Message,
                                  true, ex);
                // The null check covers an exception thrown before tempForm was assigned, or after
                // it was already released and cleared above.
                if (tempForm != null)
                    Memory.
                        ReleaseComObject(
                                         tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Completes the update started in OnFormDataUpdateBefore by writing the stored tempUdo
        /// back into the stored tempForm with LoadToForm. It then releases that form and clears the
        /// field whatever the outcome.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean) tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezing is repeated here because the call in the try is skipped when
                // LoadToForm throws.
                tempForm.Freeze(false);
                StatusBarTools.
                    DisplayErrorMessage(
                                        "DORBEFEN_ProcessForceForm_UpdateError",
                                        ex.
                                            Message);
                ExceptionHandler.
                    RegisterError(ex.
                                      Message,
                                  true, ex);
            }
            finally
            {
                Memory.
                    ReleaseComObject(
                                     tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Runs before a record is deleted. CanDelete on the document loaded from the form decides
        /// whether the delete proceeds; if it does not, the delete is cancelled with the translated
        /// DataCannotBeDeleted message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IInspectorNcmr udoDocument = (IInspectorNcmr) API.Core.Factory.UdoFactoryClass
                    .CreateDocument("",
                                    ObjectTypes.
                                    InspectorNcmr);
                ((API.Core.UIUDOBean) udoDocument).LoadFromForm(currentForm, true);

                if (!udoDocument.CanDelete())
                {
                    SetBubbleEvent(false,
                                   Translation.
                                       GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning here still runs the outer finally, so the form is unfrozen and
                    // released.
                    return;
                }
                DataSources dataSources = currentForm.DataSources;
                UserDataSources uds = dataSources.UserDataSources;
                
                // Failures while blanking the user data sources are swallowed, so they never
                // cancel the delete, and the data source objects are still released.
                try
                {
                    
                    uds.Item("InEmpFrDs").ValueEx = "";
                    uds.Item("InEmpScDs").ValueEx = "";
                    uds.Item("InEmpLsDs").ValueEx = "";
                    uds.Item("InGrCodDs").ValueEx = "";
                    uds.Item("InGrNamDs").ValueEx = "";
                    uds.Item("InGrRmkDs").ValueEx = "";
                    uds.Item("InWhsCdDs").ValueEx = "";
                    
                }
                catch 
                {
                }
                finally
                {
                    Memory.
                    ReleaseComObject(
                                     uds);
                Memory.
                    ReleaseComObject(
                                     dataSources);
                }    

            }
            catch (Exception ex)
            {
                // Any other exception cancels the delete with the translated DeleteError message
                // and is logged.
                SetBubbleEvent(false,
                               Translation.
                                   GetTranslatedMessage(
                                                        "DORBEFEN_ProcessForceForm_DeleteError",
                                                        ex.
                                                            Message));
                ExceptionHandler.
                    RegisterError(ex.
                                      Message,
                                  true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.
                    ReleaseComObject(
                                     currentForm);
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form. The document read from the form then
        /// updates the form through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udoDocument = (IInspectorNcmr) API.Core.Factory.UdoFactoryClass
                    .CreateDocument("",
                                    ObjectTypes.
                                    InspectorNcmr);
                ((API.Core.UIUDOBean) udoDocument).LoadFromForm(currentForm, true);
                ((API.Core.UIUDOBean) udoDocument).
                    LoadToFormAfterLoad(currentForm);
                // Any mode other than view is set to OK, so the loaded record is shown as
                // unchanged while a read-only view stays as it is.
                if (currentForm.Mode !=
                    SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode =
                        SAPbouiCOM.BoFormMode.
                        fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only shown and logged, because this after-event has nothing to
                // cancel.
                StatusBarTools.
                    DisplayErrorMessage(
                                        "DORBEFEN_ProcessForceForm_LoadError",
                                        ex.
                                            Message);
                ExceptionHandler.
                    RegisterError(ex.
                                      Message,
                                  true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.
                    ReleaseComObject(
                                     currentForm);
            }
        }

        /// <summary>
        /// Returns true only when the form's FormTypeEx is DORBEFEN_InsNcmr, the same string given
        /// to the EnableEvent attribute. Any other form type gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx ==
                   "DORBEFEN_InsNcmr";
        }
    }
}
