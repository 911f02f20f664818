/*
 * Handles data events of the Inspector form. Before add, update and delete, it builds an Inspector
 * document from the form's contents and lets that document check or prepare the form. If that
 * fails, it cancels the event with a translated message. After add, load and update, it writes
 * cleared or document values back into the form. Each handler takes the form from the event info,
 * gets a fresh document from the factory and releases the form's COM reference when it is done. An
 * update spans two calls: the before handler stores the form and document in fields, and the after
 * handler uses and releases them, so the two must run in that order.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Inspector")]
    partial class InspectorDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorDataEventHandler()
        {

        }

        /// <summary>
        /// Freezes the form while the document reads it, then lets LoadToFormBeforeAdd check or
        /// prepare it. A false result or any exception sets the bubble flag to false, which stops
        /// the add and shows either the document's error text or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            
            try
            {
                form.Freeze(true);
                IInspector Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Inspector);
                (Udo as UIUDOBean).LoadFromForm(form, true);

                // ErrorDescription is read only in this false branch, so it carries the message
                // left by the failed check.
                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(form))           
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether the add goes ahead, is cancelled or throws, so the form is unfrozen
                // and its COM reference released on each path.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, empties seven user data sources so the next new entry starts
        /// blank. An error here can no longer stop the add, so it goes to the status bar instead of
        /// the bubble flag.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource DS = form.DataSources;
            SAPbouiCOM.UserDataSources data = DS.UserDataSources;
            try
            {             
                data.Item("InEmpFrDs").ValueEx = "";
                data.Item("InEmpScDs").ValueEx = "";
                data.Item("InEmpLsDs").ValueEx = "";
                data.Item("InGrCodDs").ValueEx = "";
                data.Item("InGrNamDs").ValueEx = "";
                data.Item("InGrRmkDs").ValueEx = "";
                data.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Released child before parent: the user data sources, then the DataSources object
                // taken from the form, then the form itself.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Unlike the add handler, this method does not freeze the form and does not release it on
        /// success. On cancel or exception, the reference is released and the field set to null.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO go into fields instead of locals because OnFormDataUpdateAfter
                // reuses them, so the form is released here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))                   
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Writes the document built in OnFormDataUpdateBefore back into the same stored form, then
        /// releases that form and clears the field.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) runs in both branches.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }

        }

        /// <summary>
        /// Asks the document built from the form whether it may be deleted. If not, the bubble flag
        /// cancels the delete, and the early return still passes through the outer finally, which
        /// unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            
            try
            {
                form.Freeze(true);
                IInspector Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Inspector);
                (Udo as UIUDOBean).LoadFromForm(form, true);
                if (!Udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                SAPbouiCOM.DataSource DS = form.DataSources;
                SAPbouiCOM.UserDataSources data = DS.UserDataSources;
                // Clearing the seven user data sources is best effort: the empty catch keeps a
                // failure here from cancelling a delete that already passed CanDelete. The inner
                // finally releases both COM objects before the outer one releases the form.
                try
                {

                    data.Item("InEmpFrDs").ValueEx = "";
                    data.Item("InEmpScDs").ValueEx = "";
                    data.Item("InEmpLsDs").ValueEx = "";
                    data.Item("InGrCodDs").ValueEx = "";
                    data.Item("InGrNamDs").ValueEx = "";
                    data.Item("InGrRmkDs").ValueEx = "";
                    data.Item("InWhsCdDs").ValueEx = "";
                }
                catch { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(data);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DS);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// After a record loads, the document reads the form and writes its own values through
        /// LoadToFormAfterLoad while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            
            try
            {
                form.Freeze(true);
                IInspector Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Inspector);
                (Udo as UIUDOBean).LoadFromForm(form, true);
                (Udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Resets the form to OK mode so it shows no pending changes after the writes
                // above; a form in view mode keeps that mode.
                if(form.Mode!=SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Limits these handlers to forms whose FormTypeEx equals the identifier also given in the
        /// EnableEvent attribute; any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }

}
