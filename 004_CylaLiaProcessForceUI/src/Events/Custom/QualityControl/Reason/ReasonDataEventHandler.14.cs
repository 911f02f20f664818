/*
 * Handles SAP Business One data events for the DORBEFEN_Reason form, and HandleEvent limits every
 * handler here to that form type. Each before-handler builds a Reason document through
 * UdoFactoryClass, fills it from the form with LoadFromForm, and lets it validate or adjust the
 * form; any failure cancels the action through SetBubbleEvent with a translated message. After an
 * add or delete, four user data sources are cleared. The update pair shares the tempForm and
 * tempUdo fields: OnFormDataUpdateBefore fills them, and OnFormDataUpdateAfter uses them and then
 * releases them.
 */
using System;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Reason")]
    partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and rewrites its
                // fields, and the finally block always unfreezes it.
                tempForm.Freeze(true);
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                ((UIUDOBean)tempUdo).LoadFromForm((Form)tempForm, true);
                // A false result means the document rejected the record, so setting the bubble
                // flag to false stops the add and shows the document's ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd((Form)tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so a partly checked record is never saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);

            }
            finally
            {
                tempForm.Freeze(false);
                // The form object came from the event info as a COM reference, so it is released
                // here whether or not the add went ahead.
                Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSource dataSource = tempForm.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            // These four form-level user data sources are not bound to the saved record, so they
            // are emptied after an add to leave the form ready for a new entry.
            UserDataSource dsRnGrCod = userDataSources.Item("RnGrCodDs");
            UserDataSource dsRnGrNam = userDataSources.Item("RnGrNamDs");
            UserDataSource dsRnDesc = userDataSources.Item("RnGrRmkDs");
            UserDataSource dsRnUse = userDataSources.Item("RnUseDs");
            try
            {
                tempForm.Freeze(true);
                dsRnGrCod.ValueEx = "";
                dsRnGrNam.ValueEx = "";
                dsRnDesc.ValueEx = "";
                dsRnUse.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // References are released in the reverse order of how they were taken, from each
                // data source up to the form.
                Memory.ReleaseComObject(dsRnUse);
                Memory.ReleaseComObject(dsRnDesc);
                Memory.ReleaseComObject(dsRnGrNam);
                Memory.ReleaseComObject(dsRnGrCod);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A form left in the field by an earlier update is released first; otherwise the
                // field would be overwritten and that reference would never be freed.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                tempForm = businessObjectInfo.CurrentForm;
                // The document is kept in a field instead of a local so that OnFormDataUpdateAfter
                // can write its state back to the same form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                ((UIUDOBean)tempUdo).LoadFromForm((Form)tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate((Form)tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // When the update is cancelled, the form reference is released and the field
                    // is cleared, so it does not outlive the rejected update.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm((Form)tempForm);
                // Unfreezes the form without a matching Freeze(true) in this pair of handlers;
                // tempForm is released in the finally block below.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // An after-event cannot cancel the update, so errors here are only shown on the
                // status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clearing the field means the next OnFormDataUpdateBefore starts with no form
                // left over from this update.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // The document decides whether the record may be deleted; a refusal cancels the
                // delete with a fixed message and no details.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The user data sources are cleared only when the delete is allowed, so a
                    // blocked delete leaves the form's values unchanged.
                    DataSource dataSource = tempForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource dsRnGrCod = userDataSources.Item("RnGrCodDs");
                    UserDataSource dsRnGrNam = userDataSources.Item("RnGrNamDs");
                    UserDataSource dsRnDesc = userDataSources.Item("RnGrRmkDs");
                    UserDataSource dsRnUse = userDataSources.Item("RnUseDs");
                    try
                    {
                        dsRnGrCod.ValueEx = "";
                        dsRnGrNam.ValueEx = "";
                        dsRnDesc.ValueEx = "";
                        dsRnUse.ValueEx = "";
                    }
                    finally
                    {
                        // These inner releases cover only the data-source references; the form
                        // itself is released by the outer finally block.
                        Memory.ReleaseComObject(dsRnUse);
                        Memory.ReleaseComObject(dsRnDesc);
                        Memory.ReleaseComObject(dsRnGrNam);
                        Memory.ReleaseComObject(dsRnGrCod);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                ((UIUDOBean)tempUdo).LoadFromForm((Form)tempForm, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad((Form)tempForm);
                // Writing values into the form can switch it out of OK mode, so it is set back to
                // OK mode to show no unsaved changes; view mode is left as it is so a read-only
                // form stays read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // The load has already taken place, so errors are only reported on the status bar
                // and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// The base class is expected to call this check before dispatching any data event to the
        /// handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts every handler in this class to forms whose type is DORBEFEN_Reason.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
