/*
 * Handles data events of the costed bill of materials saved report form: before and after update,
 * before and after delete, and after load. Each "before" handler stores the form and a newly
 * created document object in the fields temporaryForm and temporaryUdo, and the matching "after"
 * handler reads them, so a before call must come before its after call on the same instance. The
 * document object reads the form's values, checks or prepares them, and writes results back to the
 * form. A false result or an exception cancels the action through SetBubbleEvent with a translated
 * message. After an update, a form user data source named "Load" is set to "1" and is created if
 * it does not yet exist.
 */
using System;
using CylaLia.ProcessForce.API.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.UI.Views.Custom;
using CylaLia.ProcessForce.API.Controls;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.Core.DI.Database.MasterData;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport.SubForms;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// On success the form stays frozen after this handler returns and is only unfrozen in the
        /// finally block of OnFormDataUpdateAfter, so the screen does not redraw between the two
        /// events.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                // A new document object is created for each update and kept in temporaryUdo so
                // that OnFormDataUpdateAfter works on the same object that read the form here.
                temporaryUdo = UdoFactoryClass.CreateDocument("");
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                // A false return cancels the update, so the form is unfrozen first rather than
                // left frozen, and the document's ErrorDescription is included in the message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Also unfreezes on failure, because the freeze taken at the start of the try
                // block would otherwise remain.
                temporaryForm.Freeze(false);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// Passes the save result to the document object kept by OnFormDataUpdateBefore and then
        /// writes its values back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                // Item("Load") throws when the data source is missing, and the catch block then
                // adds it as a short number of length 5. Both branches set the value to "1" and
                // release the COM objects in reverse order of acquisition.
                try
                {
                    SAPbouiCOM.DataSource ds = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                    SAPbouiCOM.UserDataSource userDataSource = uds.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);

                    }
                }
                catch
                {
                    SAPbouiCOM.DataSource ds = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                    try
                    {
                        SAPbouiCOM.UserDataSource userDataSource = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Runs even if the reload fails, ending the freeze started in
                // OnFormDataUpdateBefore and releasing the stored form, which must not be used
                // again until it is reassigned.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Unlike the update handler, the fields are assigned outside the try block, so an
        /// exception from CreateDocument is not caught here. The freeze lasts only for the duration
        /// of this handler.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("");
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // When CanDelete returns false, the deletion is cancelled with a fixed translated
                // message that carries no error text.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on temporaryUdo and temporaryForm set by OnFormDataDeleteBefore. The
        /// Freeze(false) call repeats the unfreeze already done there, and the stored form
        /// reference is then released.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and a new document object instead of the shared fields, so it does not
        /// depend on any earlier event having run.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                ICostedBillOfMaterials costedBillOfMaterials = UdoFactoryClass.CreateDocument("");
                (costedBillOfMaterials as UIUDOBean).LoadFromForm(form);
                (costedBillOfMaterials as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form obtained from businessObjectInfo whether or not loading
                // succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Restricts every handler in this class to forms of type DORBEFEN_CBMRep; events from other
        /// forms are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
