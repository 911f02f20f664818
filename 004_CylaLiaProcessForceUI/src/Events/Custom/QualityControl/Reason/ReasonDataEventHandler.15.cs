/*
 * Keeps a DORBEFEN_Reason form in step with a reason document object during its add, update,
 * delete and load data events. Each handler gets a new reason object from the factory and fills it
 * from the form. The object then either checks or prepares the form before a change, or writes its
 * values back to the form afterwards. In the before-handlers, a false result or an exception
 * cancels the event through SetBubbleEvent with a translated message. Update spans two calls that
 * share the tempForm and tempUdo fields, so the after-handler depends on the state the
 * before-handler leaves. Form and data source objects are released with Memory.ReleaseComObject in
 * finally blocks after use.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is saved. The form stays frozen while the reason object loads from it
        /// and LoadToFormBeforeAdd checks or prepares it. A false result cancels the add, and the
        /// object's ErrorDescription goes into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The object is local to this call, so nothing from the add check carries over
                    // into OnFormDataAddAfter.
                    IReason tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.formProcessForceReason);
                    ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage(
                                "DORBEFEN_ProcessForceForm_AddError",
                                tempUdo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // An exception while loading or checking also cancels the add, with the
                    // exception text in place of ErrorDescription, and is then registered.
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen and released whether the check passed, failed or threw.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// After an add, empties the RnGrCodDs, RnGrNamDs, RnGrRmkDs and RnUseDs user data sources
        /// so the form shows blank fields for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSource = form.DataSources;
                var userDataSources = dataSource.UserDataSources;
                // The items are fetched before the inner try so the finally can release each one.
                // Releases run in reverse order: items first, then the collections, then the form.
                var rnCode = userDataSources.Item("RnGrCodDs");
                var rnName = userDataSources.Item("RnGrNamDs");
                var rnRemarks = userDataSources.Item("RnGrRmkDs");
                var isActive = userDataSources.Item("RnUseDs");
                try
                {
                    form.Freeze(true);
                    rnCode.ValueEx = "";
                    rnName.ValueEx = "";
                    rnRemarks.ValueEx = "";
                    isActive.ValueEx = "";                    
                }                
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(isActive);
                    Memory.ReleaseComObject(rnRemarks);
                    Memory.ReleaseComObject(rnName);
                    Memory.ReleaseComObject(rnCode);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike add, this handler keeps state across calls. On success, tempForm and tempUdo stay
        /// set for OnFormDataUpdateAfter. The form is released and tempForm set to null only when
        /// the check fails or throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.formProcessForceReason);
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage(
                                "DORBEFEN_ProcessForceForm_UpdateError",
                                tempUdo.ErrorDescription));
                        // Nulling tempForm after the release keeps no reference to a form whose
                        // update was cancelled.
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    // tempForm can still be null here if the exception came from reading
                    // CurrentForm, hence the check before releasing.
                    if (tempForm != null)
                        Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the tempUdo and tempForm stored by OnFormDataUpdateBefore. LoadToForm writes the
        /// object's values back to the form, and the form is unfrozen on both the success and
        /// failure paths.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    // Errors here are shown on the status bar and registered rather than passed
                    // through SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Releasing and nulling tempForm in the finally ends the shared state, so the
                    // next update starts with a fresh form reference from its own before-handler.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// The decision rests on CanDelete of the object loaded from the form. False cancels the
        /// delete with a translated message that has no argument. Otherwise the four user data
        /// sources are emptied and the delete is left to proceed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReason tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.formProcessForceReason);
                    ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // These objects are released inside the else branch. The form itself is
                        // released in the outer finally, after it has been unfrozen.
                        var dataSource = form.DataSources;
                        var userDataSources = dataSource.UserDataSources;
                        var rnCode = userDataSources.Item("RnGrCodDs");
                        var rnName = userDataSources.Item("RnGrNamDs");
                        var rnRemarks = userDataSources.Item("RnGrRmkDs");
                        var isActive = userDataSources.Item("RnUseDs");
                        try
                        {
                            rnCode.ValueEx = "";
                            rnName.ValueEx = "";
                            rnRemarks.ValueEx = "";
                            isActive.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(isActive);
                            Memory.ReleaseComObject(rnRemarks);
                            Memory.ReleaseComObject(rnName);
                            Memory.ReleaseComObject(rnCode);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception during the check or the clearing cancels the delete and is
                    // registered.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record is loaded, the reason object reads the form and LoadToFormAfterLoad
        /// updates the form from it, all while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {                    
                    form.Freeze(true);

                    IReason tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.formProcessForceReason);
                    ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                    ((UIUDOBean)tempUdo).LoadToFormAfterLoad(form);

                    // Setting OK mode marks the freshly loaded form as having no pending changes.
                    // A form in view mode is left as it is, so it stays read-only.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }        
                }
                
                catch (Exception e)
                {
                    // Load errors are only shown on the status bar and registered, because an
                    // after-event has no bubble flag to clear here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms whose type is DORBEFEN_Reason are handled; every other form type is
        /// passed over by this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact string comparison against the same form type named in the EnableEvent
                // attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
