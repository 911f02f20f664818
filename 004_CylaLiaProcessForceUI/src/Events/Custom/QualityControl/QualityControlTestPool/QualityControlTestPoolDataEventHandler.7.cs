/*
 * Runs the QC test pool form's add, update, delete and load data events. Each handler builds a
 * pool document object from the form's current contents and either validates it or pushes values
 * back to the form. A failed check cancels the event through SetBubbleEvent(false, message). Add
 * and update pass the tempUdo field from their before-handler to their after-handler, and update
 * also passes tempForm. Because of this, an after-handler depends on the matching before-handler
 * having run first. Every handler freezes the form while it works and releases COM references in
 * finally blocks, so unfreezing and release also happen on error paths.
 */
using System.Collections.Generic;
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.Native;
using CylaLia.ProcessForce.API.Core.GUIDs;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Utils.SBO;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolDataEventHandler : ApplicationDataEvent
    {
        public QualityControlTestPoolDataEventHandler() : base()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suppresses redraw while values are written; the finally block unfreezes
                // it even after an exception.
                form.Freeze(true);

                // The document is stored in tempUdo rather than a local, because
                // OnFormDataAddAfter calls AfterAdd on this same object.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false return means the add-time preparation failed; its ErrorDescription is
                // placed into the translated message, and SetBubbleEvent(false, ...) stops the
                // add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    string mes = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    base.SetBubbleEvent(false, mes);
                }
            }
            catch (Exception ex)
            {
                string mes = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                base.SetBubbleEvent(false, mes);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form reference is released here; the after-handler takes a new one from its
                // own event info.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd receives ActionSuccess and runs whether the add succeeded or not.
            try
            {
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                // These thirteen user data sources are emptied after every add, successful or
                // failed, so no values from the added pool remain in them.
                List<string> names = new List<string>();
                names.Add("ItmNamDs");
                names.Add("ItmUoMDs");
                names.Add("UsdCntDs");
                names.Add("TPrlTCDs");
                names.Add("CmplNoDs");
                names.Add("InspTCDs");
                names.Add("NInsTCDs");
                names.Add("NcSerDs");
                names.Add("TrMfDNmDs");
                names.Add("TrMfSerDs");
                names.Add("TrMfONmDs");
                names.Add("TrMfOStDs");
                names.Add("TrMfOTCDs");
                try
                {
                    foreach (string name in names)
                    {
                        UserDataSource userDataSource = userDataSources.Item(name);
                        // Each write has its own try, so one failing write does not stop the rest.
                        // The Item lookup sits outside it, though: a missing name jumps to the
                        // outer empty catch and skips the remaining names.
                        try
                        {
                            userDataSource.ValueEx = "";
                        }
                        catch
                        { }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                catch
                { }
                finally
                {
                    // Released in the inner finally, so they are freed even when the loop stops
                    // early.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in tempForm because OnFormDataUpdateAfter reloads the document into
            // it and then releases it.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // The closing checks run only when the status being saved is "CL".
                if (tempUdo.U_Status == "CL")
                {

                    string messageKey = string.Empty;
                    // Codes 1 to 5 each select a warning key; 0, or any value not listed, leaves
                    // the key empty, and the update continues without a prompt.
                    switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                    {
                        case 0:
                            messageKey = string.Empty;
                            break;
                        case 1:
                            messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                            break;
                        case 2:
                            messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient";
                            break;
                        case 3:
                            messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                            break;
                        case 4:
                            messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient";
                            break;
                        case 5:
                            messageKey = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;
                    }
                    if (!string.IsNullOrWhiteSpace(messageKey))
                    {
                        // The MessageBox returns the number of the pressed button, with 2 (No) as
                        // the default. For example, code 2 shows the acceptance-count warning:
                        // answering Yes (1) continues to LoadToFormBeforeUpdate, while No (2)
                        // cancels the update.
                        if (((SAPbouiCOM.IApplication)CylaLia.Core.Connection.ConnectionHolder.Application).MessageBox(Translation.GetTranslatedMessage(messageKey), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                        {
                            base.SetBubbleEvent(false);
                            // The return skips LoadToFormBeforeUpdate, but the finally block still
                            // unfreezes the form and, since bubbling is now off, releases
                            // tempForm.
                            return;
                        }

                    }

                }
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    string mes = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    base.SetBubbleEvent(false, mes);
                }
            }
            catch (Exception ex)
            {
                string mes = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                base.SetBubbleEvent(false, mes);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // When the update is cancelled there is no after-handler to release tempForm, so
                // it is released here; otherwise OnFormDataUpdateAfter releases it.
                if (!GetBubbleEvent())
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                // tempForm was already unfrozen in the before-handler; this unfreezes it again
                // before the current form is frozen.
                tempForm.Freeze(false);
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The form is reloaded and its mode changed only after a successful update;
                    // after a failure the form is left as it is.
                    if (businessObjectInfo.ActionSuccess == true)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        if (tempUdo.U_Status == "CL")
                        {
                            // A closed pool is set to view mode; other pools are set to OK mode.
                            form.Mode = BoFormMode.fm_VIEW_MODE;
                        }
                        else
                        {
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        try
                        {
                            // If the "Load" source does not exist yet, Item throws; the catch then
                            // creates it as a short number of size 5 and writes the same value.
                            form.DataSources.UserDataSources.Item("Load").Value = "8";
                        }
                        catch
                        {

                            (form.DataSources.UserDataSources as SAPbouiCOM.IUserDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "8";
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // This unfreezes tempForm again on the error path, before the error is shown in
                // the status bar.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // tempForm is released in every path of this handler, which completes the hand-off
                // from OnFormDataUpdateBefore.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {


            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityControlTestPool udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (udo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete returning false cancels the deletion with a translated message; the
                // return still runs the finally block, which unfreezes and releases the form.
                if (!udo.CanDelete())
                {

                    string mes = Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted");
                    base.SetBubbleEvent(false, mes);
                    return;
                }
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;

                // These six sources are a subset of the thirteen cleared after an add. The lookups
                // are outside the inner try, so a missing source reaches the outer catch and
                // cancels the delete with an error.
                UserDataSource valueTAbsDS = userDataSources.Item("ItmNamDs");
                UserDataSource uOMTAbsDS2 = userDataSources.Item("ItmUoMDs");
                UserDataSource containedQtyDS = userDataSources.Item("UsdCntDs");
                UserDataSource testCodeDS = userDataSources.Item("TPrlTCDs");
                UserDataSource completionNumDS = userDataSources.Item("CmplNoDs");
                UserDataSource inspPlanTestCodeDS = userDataSources.Item("InspTCDs");

                try
                {
                    valueTAbsDS.ValueEx = "";
                    uOMTAbsDS2.ValueEx = "";
                    containedQtyDS.ValueEx = "";
                    testCodeDS.ValueEx = "";
                    completionNumDS.ValueEx = "";
                    inspPlanTestCodeDS.ValueEx = "";
                }
                catch
                { }
                finally
                {
                    // Each source and its containers are released in the reverse order of
                    // acquisition, whether or not clearing succeeded.
                    Core.DI.Tools.Memory.ReleaseComObject(inspPlanTestCodeDS);
                    Core.DI.Tools.Memory.ReleaseComObject(completionNumDS);
                    Core.DI.Tools.Memory.ReleaseComObject(testCodeDS);
                    Core.DI.Tools.Memory.ReleaseComObject(containedQtyDS);
                    Core.DI.Tools.Memory.ReleaseComObject(uOMTAbsDS2);
                    Core.DI.Tools.Memory.ReleaseComObject(valueTAbsDS);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                string mes = Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                base.SetBubbleEvent(false, mes);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The pool is read back from the freshly loaded form and written out again through
                // LoadToFormAfterLoad. SetControlsOnQCTestPoolForm then adjusts the controls using
                // the same document object.
                IQualityControlTestPool udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                FormTools.SetControlsOnQCTestPoolForm(form, udo);
            }
            catch (Exception ex)
            {
                // This is an after-event, so an error is only reported in the status bar and
                // logged; the load itself is not undone.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only events from the "DORBEFEN_QCPool" form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCPool";
        }
    }
}
