/*
 * Handles the data events of the task form type: before and after add, update and delete, and
 * after load. Each Before handler stores the current form and a new task document from the factory
 * in the shared TemporaryForm and TemporaryUdo fields, freezes the form and fills the document
 * from it. The matching After handler reuses those fields, passes ActionSuccess to the document,
 * then unfreezes and releases the form. Each After handler depends on its Before handler having
 * run first on the same instance. Load-after works only on local variables.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler()
            : base()
        {
        }

        #region Override
        /// <summary>
        /// Fills a fresh task document from the form, then lets it write values back before the
        /// add. On any exception it unfreezes the form, cancels the add through
        /// SetBubbleEvent(false, message) and releases the form. On success the form stays frozen
        /// and held until OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These fields are read later by OnFormDataAddAfter, so both events must use this same
            // handler instance.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("",
                CylaLia.ProcessForce.API.Core.ObjectTypes.otTask);
            try
            {
                // The freeze is kept on success and is lifted in the After handler's finally
                // block.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                 (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// AfterAdd gets the success flag, so it also runs when the add failed. Errors here are
        /// only displayed, and the finally block always unfreezes and releases the form stored by
        /// the Before handler.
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
        /// Works like the add Before handler, but calls LoadToFormBeforeUpdate, with the same
        /// cancel-and-release path on exceptions.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("",
                CylaLia.ProcessForce.API.Core.ObjectTypes.otTask);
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
        /// Passes the success flag to the document, reloads the form from it and reapplies the
        /// column access on the checkpoint list matrix. It then makes sure the user data source
        /// "Load" holds "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                DataSource _ds = TemporaryForm.DataSources;
                UserDataSources _uds = _ds.UserDataSources;
                try
                {
                    // Item throws when "Load" does not exist yet. The catch then adds it as a
                    // short number of size 5 and sets the same value, so both paths end with "3".
                    try
                    {
                        UserDataSource _el_ch = _uds.Item("Load");
                        try
                        {
                            _el_ch.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_el_ch);
                        }
                    }
                    catch
                    {
                        UserDataSource _el_ch = _uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            _el_ch.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_el_ch);
                        }
                    }
                }
                finally
                {
                    // Releases the collection COM objects in reverse order of retrieval, whatever
                    // happens above.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_ds);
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
        /// Loads the document from the form without the second argument. If CanDelete returns
        /// false, the delete is cancelled with a translated message that includes the document's
        /// Code. Any exception also cancels it with the exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("",
                CylaLia.ProcessForce.API.Core.ObjectTypes.otTask);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                
            if (!TemporaryUdo.CanDelete())
            {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation
                            .GetTranslatedMessage
                             ("DORBEFEN_Task_CannotDeleteThisEntry",
                             new object[] { TemporaryUdo.Code }));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the freeze is lifted here on every path.
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled. Otherwise it is kept
                // for OnFormDataDeleteAfter, which releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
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
        /// Uses local variables instead of the shared fields, so a load does not overwrite a
        /// pending Before/After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _currentForm =  businessObjectInfo.CurrentForm;

            ITask _tmpUdo = UdoFactoryClass.CreateDocument("",
                CylaLia.ProcessForce.API.Core.ObjectTypes.otTask);
            try
            {
                _currentForm.Freeze(true);
                (_tmpUdo as UIUDOBean).LoadFromForm(_currentForm);
                (_tmpUdo as UIUDOBean).LoadToFormAfterLoad(_currentForm);
                // Any mode other than view is forced to OK mode, so a freshly loaded record does
                // not stay in add or update mode.
                if (_currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    _currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(_currentForm, _tmpUdo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                _currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_currentForm);
            }

        }
        /// <summary>
        /// Returns true only on an exact, case-sensitive match of the form type string.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
        #endregion

    }
}
