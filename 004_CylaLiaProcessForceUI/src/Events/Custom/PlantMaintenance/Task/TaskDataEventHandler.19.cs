/*
 * Handles data events for forms of type "DORBEFEN_Task" by moving form values through a task
 * document created with UdoFactoryClass. Before add, update and delete, it stores the current form
 * in TemporaryForm and a new document in TemporaryUdo, freezes the form and loads the document
 * from it. The matching after handler passes ActionSuccess to that same document, unfreezes the
 * form and releases its COM reference. Each After handler therefore depends on the Before handler
 * of the same action having set both shared fields. Errors in Before handlers cancel the action
 * through SetBubbleEvent, and errors in After handlers are shown through ExceptionHandler.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;


using System.Xml.Serialization;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events.UIEventArgs.FormEventArgs;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using System.Windows.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.WindowsForm;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.API.Queries.PlantMaintenance.Task;
using System.Data.Common;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
        {

        }

        /// <summary>
        /// The form stays frozen after this returns normally and is unfrozen in OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // When this fails, the add is cancelled with the exception message, so the freeze
                // is undone and the form released here rather than in the after handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Reports the add outcome to the document built in OnFormDataAddBefore, and the finally
        /// block ends that freeze even if AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        /// <summary>
        /// Follows the add flow, except that the document writes back through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update the document refreshes the form and the checkpoint matrix column
        /// access, and then sets the user data source "Load" to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                SAPbouiCOM.DataSource ds = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources dataSources = ds.UserDataSources;
                try
                {
                    try
                    {
                        // If looking up "Load" throws, the catch creates it as a short number of
                        // size 5 and sets the same value, so the value is written in both cases.
                        SAPbouiCOM.UserDataSource check = dataSources.Item("Load");
                        try { check.ValueEx = "3"; }
                        finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(check); }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource check = dataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try { check.ValueEx = "3"; }
                        finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(check); }
                    }
                }
                finally
                {
                    // Both COM wrappers are released even when setting the value fails.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// CanDelete returning false cancels the delete with a translated message that includes the
        /// task Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // Unlike add and update, LoadFromForm is called here without the second argument.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                if(!TemporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete has been cancelled; otherwise it is
                // kept for OnFormDataDeleteAfter, which releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        /// <summary>
        /// Receives the TemporaryUdo set in OnFormDataDeleteBefore and passes it the delete
        /// outcome.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses local variables instead of the shared fields, so loading does not overwrite a form
        /// or document that a Before handler is holding.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            ITask Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                Form.Freeze(true);
                (Udo as UIUDOBean).LoadFromForm(Form);
                (Udo as UIUDOBean).LoadToFormAfterLoad(Form);
                // Any mode other than view is forced to OK mode, so a freshly loaded record starts
                // with no pending changes.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(Form, Udo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally{
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly matches "DORBEFEN_Task", using a
        /// case-sensitive comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
            return result;
        }
    }
}
