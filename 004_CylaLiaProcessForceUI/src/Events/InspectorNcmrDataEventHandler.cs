/*
 * Guards and refreshes an inspector nonconformance report form around form data events. Each
 * handler takes the current form from the event info, builds a DORBEFEN_OI23 document through the
 * factory and copies the form's values into it. It then either asks the document whether the add,
 * update or delete may go ahead, or lets it write values back to the form. A false answer or an
 * exception in a before-event calls SetBubbleEvent(false, ...) with a translated message to stop
 * the action, while after-events only show a status bar error. The update pair shares the form and
 * document through two fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using PostSharp.Patterns.Diagnostics;
using System;


namespace CylaLia.ProcessForce.UI.Events
{
    namespace Custom.QualityControl.InspectorNcmr
    {
        /// <summary>
        /// Checks nonconformance report data before add, update and delete, and refreshes the form
        /// after add, update and load. Each handler builds a DORBEFEN_OI23 document from the current
        /// form.
        /// </summary>
        [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InsNcmr")]
        internal class InspectorNcmrDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
        {
            /// <summary>
            /// Nothing to set up here; the two update fields start as null.
            /// </summary>
            public InspectorNcmrDataEventHandler()

            {
            }

            #region Event declarations
            public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
            {
                SAPbouiCOM.Form tempForm = null;

                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form is frozen while the document reads and writes its items, and the
                    // finally block unfreezes and releases it whether the check passes, fails or
                    // throws.
                    tempForm.Freeze(true);
                    // A new document is built for each event rather than kept between events.
                    IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OI23);
                    // The document is filled from the form before it is checked, so the check sees
                    // the values about to be saved.
                    tempUdo.LoadFromForm(tempForm, true);
                    // On false the document's ErrorDescription goes into the translated message
                    // and bubbling is turned off, so the add does not go through.
                    if (tempUdo.LoadToFormBeforeAdd(tempForm) == false)
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));

                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, and is both shown through the bubble
                    // message and registered with the exception handler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
                return;
            }

            public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                SAPbouiCOM.Form tempForm = null;
                SAPbouiCOM.DataSource tempDS = null;
                SAPbouiCOM.UserDataSources tempUsrDS = null;
                tempForm = businessObjectInfo.CurrentForm;
                // The data sources are taken before the try so the finally can release them, in
                // the reverse of the order they were obtained.
                tempDS = tempForm.DataSources;
                tempUsrDS = tempDS.UserDataSources;
                try
                {
                    // After a successful add the seven user data sources are emptied so the next
                    // entry does not carry over the values just saved.
                    tempUsrDS.Item("InEmpFrDs").ValueEx = "";
                    tempUsrDS.Item("InEmpScDs").ValueEx = "";
                    tempUsrDS.Item("InEmpLsDs").ValueEx = "";
                    tempUsrDS.Item("InGrCodDs").ValueEx = "";
                    tempUsrDS.Item("InGrNamDs").ValueEx = "";
                    tempUsrDS.Item("InGrRmkDs").ValueEx = "";
                    tempUsrDS.Item("InWhsCdDs").ValueEx = "";
                }
                catch (Exception ex)
                {
                    // The record is already added at this point, so an error is only shown on the
                    // status bar and nothing is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempUsrDS);
                    Memory.ReleaseComObject(tempDS);
                    Memory.ReleaseComObject(tempForm);
                }
                return;
            }

            public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    // Assigned to the fields rather than locals so the after-update handler can
                    // reuse the same form and document. The form is released here only when the
                    // update is cancelled, since OnFormDataUpdateAfter then does not run.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OI23);
                    tempUdo.LoadFromForm(tempForm, true);
                    // On false the update is cancelled with the document's ErrorDescription, and
                    // the form field is released and set to null.
                    if (tempUdo.LoadToFormBeforeUpdate(tempForm) == false)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
                catch (Exception ex)
                {
                    // An exception cancels the update the same way, and the field is nulled after
                    // release so no released form stays in it.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                return;
            }

            /// <summary>
            /// Shared between the update handlers: set in OnFormDataUpdateBefore and used, then
            /// released and cleared, in OnFormDataUpdateAfter.
            /// </summary>
            private SAPbouiCOM.Form tempForm = null;
            private IInspectorNcmr tempUdo = null;
            public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                try
                {
                    // The document built before the update writes its values back onto the form
                    // once the update has gone through.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Freeze(false) is called in both paths so the form is left unfrozen whether
                    // or not LoadToForm throws.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is released and the field cleared after each update, so the next
                    // OnFormDataUpdateBefore takes a fresh reference.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }

            public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
            {
                SAPbouiCOM.Form tempForm = null;
                SAPbouiCOM.DataSource tempDS = null;
                SAPbouiCOM.UserDataSources tempUsrDS = null;
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OI23);
                    tempUdo.LoadFromForm(tempForm, true);
                    // CanDelete decides whether the record may go; on false the delete is
                    // cancelled with a fixed translated message and no error detail.
                    if (tempUdo.CanDelete() == false)
                    { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted")); }
                    else
                    {
                        // Only when deletion is allowed are the same seven user data sources
                        // emptied as after an add, so the form keeps none of the deleted record's
                        // values.
                        tempDS = tempForm.DataSources;
                        tempUsrDS = tempDS.UserDataSources;
                        // Errors while clearing are swallowed so they cannot cancel a delete that
                        // CanDelete allowed; the data sources are still released in the finally.
                        try
                        {
                            tempUsrDS.Item("InEmpFrDs").ValueEx = "";
                            tempUsrDS.Item("InEmpScDs").ValueEx = "";
                            tempUsrDS.Item("InEmpLsDs").ValueEx = "";
                            tempUsrDS.Item("InGrCodDs").ValueEx = "";
                            tempUsrDS.Item("InGrNamDs").ValueEx = "";
                            tempUsrDS.Item("InGrRmkDs").ValueEx = "";
                            tempUsrDS.Item("InWhsCdDs").ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(tempUsrDS);
                            Memory.ReleaseComObject(tempDS);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any other exception, including one from CanDelete or LoadFromForm, cancels
                    // the delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
                return;
            }

            public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
            {
                SAPbouiCOM.Form tempForm = null;
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OI23);
                    tempUdo.LoadFromForm(tempForm, true);

                    // The document writes its values onto the form for the record that has just
                    // been loaded.
                    tempUdo.LoadToFormAfterLoad(tempForm);


                    // Resetting to OK mode marks the loaded record as unchanged, so the values
                    // just written do not count as user edits; a form in view mode is left as it
                    // is.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // The load has already happened, so an error is only shown on the status bar.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            #endregion

            #region Function implementations
            /// <summary>
            /// Only forms of type DORBEFEN_InsNcmr are handled, which is the same type as in the
            /// EnableEvent attribute.
            /// </summary>
            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            {
                bool ret = false;

                // FormTypeEx is compared exactly, case included; any other form type returns
                // false.
                ret = businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";

                return ret;
            }
            #endregion
        }
    }
}
