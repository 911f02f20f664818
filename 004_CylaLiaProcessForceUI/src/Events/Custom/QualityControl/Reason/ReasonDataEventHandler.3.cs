/*
 * Handles data events of the quality control reason form by building a reason document from the
 * form and letting it validate or refresh the form. Before add, update and delete, a failed check
 * or an exception cancels the event through SetBubbleEvent with a translated message. After add,
 * and before an allowed delete, four user data sources are emptied. An update spans two events:
 * the tempForm and tempUdo fields carry the form and document from the before event to the after
 * event. Handlers release the COM objects they obtain, mostly in finally blocks.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    /// <summary>
    /// The attribute takes the same string that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read; the finally block undoes it on
                // every path.
                form.Freeze(true);
                IReason udo = UdoFactoryClass.CreateDocument(ObjectTypes.U_PF_QualityControlReason);
                (udo as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so the record is not saved after a failed
                // read or check.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form reference is released in finally, even when the add was cancelled.
                form.Release();
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            // These four user data sources are emptied once the add succeeds, so their values do
            // not carry over into the next entry.
            var ds1 = userDataSources.Item("RnGrCodDs");
            var ds2 = userDataSources.Item("RnGrNamDs");
            var ds3 = userDataSources.Item("RnGrRmkDs");
            var ds4 = userDataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);

                ds1.ValueEx = "";
                ds2.ValueEx = "";
                ds3.ValueEx = "";
                ds4.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Releases run in reverse order of acquisition, children before the collections
                // that produced them.
                ds4.Release();
                ds3.Release();
                ds2.Release();
                ds1.Release();
                userDataSources.Release();
                dataSources.Release();
                form.Release();
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields, not locals, because
                // OnFormDataUpdateAfter writes the same document back to the same form and
                // releases it there.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.U_PF_QualityControlReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // When the check fails, the update is cancelled, so the form is released and
                    // the field cleared here.
                    tempForm.Release();
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // tempForm can still be null if reading CurrentForm threw.
                if (tempForm != null)
                    tempForm.Release();
                tempForm = null;
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reuses the document built in OnFormDataUpdateBefore to write its values back to the
            // form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clearing the field after release means the next update must set it again in the
                // before event.
                tempForm.Release();
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var reasonUDO = UdoFactoryClass.CreateDocument(ObjectTypes.U_PF_QualityControlReason);
                (reasonUDO as UIUDOBean).LoadFromForm(form);

                // If CanDelete returns false, the return still passes through the outer finally,
                // which unfreezes and releases the form.
                if (!reasonUDO.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                else
                {

                    // The four user data sources are cleared only when deletion is allowed,
                    // matching what OnFormDataAddAfter does.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var ds1 = userDataSources.Item("RnGrCodDs");
                    var ds2 = userDataSources.Item("RnGrNamDs");
                    var ds3 = userDataSources.Item("RnGrRmkDs");
                    var ds4 = userDataSources.Item("RnUseDs");

                    try
                    {
                        ds1.ValueEx = "";
                        ds2.ValueEx = "";
                        ds3.ValueEx = "";
                        ds4.ValueEx = "";
                    }
                    finally
                    {
                        ds4.Release();
                        ds3.Release();
                        ds2.Release();
                        ds1.Release();
                        userDataSources.Release();
                        dataSources.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.Release();
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var reasonUDT = UdoFactoryClass.CreateDocument(ObjectTypes.U_PF_QualityControlReason);
                (reasonUDT as UIUDOBean).LoadFromForm(form);
                (reasonUDT as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode; any other mode is set to OK once the
                // document has written to the form.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are shown on the status bar and logged; the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                form.Release();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals "DORBEFEN_Reason" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }
    }
}
