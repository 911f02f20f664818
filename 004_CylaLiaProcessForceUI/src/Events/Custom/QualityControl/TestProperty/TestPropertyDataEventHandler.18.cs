/*
 * Handles the data events of the DORBEFEN_TestPrp form: add, update, delete and load. Each handler
 * creates an ITestProperty document from the factory, fills it from the form with LoadFromForm,
 * and then lets it validate or write values back through the matching LoadToForm call. A failure
 * in a Before event cancels the action with SetBubbleEvent and a translated message. A failure in
 * an After event is shown on the status bar instead. Forms are frozen while the work runs and COM
 * objects are released afterwards, and update carries its form and document across two events in
 * shared fields.
 */
using CylaLia.Core.Battery.Current;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using NLog;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// The add is validated by building a document from the form's current contents. If
        /// LoadToFormBeforeAdd reports false, the add is cancelled and the document's
        /// ErrorDescription is passed into the translated error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty tempUdo;
                    // A new document is created on every call, so nothing carries over from
                    // earlier add attempts.
                    tempUdo = (ITestProperty)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_TestProperty);

                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // SetBubbleEvent(false, …) cancels the add, so the record is not saved when
                    // the document rejects it.
                    if ((tempUdo as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                    {
                        base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception Ex)
                {
                    // An exception also cancels the add, so a failed load never lets the record
                    // through. The error is registered as well as shown.
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }
                finally
                {
                    // This runs on every path, including a cancelled add, so the form is never
                    // left frozen. The form's COM reference is released only after unfreezing.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from outside the inner block, such as reading CurrentForm, reach the
                // caller unchanged.
                throw;
            }

        }
        /// <summary>
        /// After a successful add, the four user data sources TsGrCodDs, TsGrNamDs, TsGrRmkDs and
        /// TsPrUseDs are blanked.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            SAPbouiCOM.DataSource dataSource;
            SAPbouiCOM.UserDataSources userDataSources;
            SAPbouiCOM.UserDataSource userDataSource_TsGrCod;
            SAPbouiCOM.UserDataSource userDataSource_TsGrNam;
            SAPbouiCOM.UserDataSource userDataSource_TsGrRmk;
            SAPbouiCOM.UserDataSource userDataSource_TsPrUse;
            

            try
            {
                form = businessObjectInfo.CurrentForm;
                dataSource = form.DataSources;
                userDataSources = dataSource.UserDataSources;
                // Each Item lookup returns a separate COM object, and each one is released in the
                // finally below.
                userDataSource_TsGrCod = userDataSources.Item("TsGrCodDs");
                userDataSource_TsGrNam = userDataSources.Item("TsGrNamDs");
                userDataSource_TsGrRmk = userDataSources.Item("TsGrRmkDs");
                userDataSource_TsPrUse = userDataSources.Item("TsPrUseDs");
                // There is no catch here, so a failure to blank a value still unfreezes and
                // releases everything and then reaches the outer rethrow.
                try
                {
                    form.Freeze(true);
                    userDataSource_TsGrCod.ValueEx = "";
                    userDataSource_TsGrNam.ValueEx = "";
                    userDataSource_TsGrRmk.ValueEx = "";
                    userDataSource_TsPrUse.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released in the reverse order they were obtained: the innermost
                    // data sources first and the form last.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsPrUse);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsGrRmk);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsGrNam);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsGrCod);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

     
        /// <summary>
        /// Update spans two events: this method freezes tempForm and builds tempUdo in fields that
        /// OnFormDataUpdateAfter reads, so the form stays frozen until the After event runs. If
        /// this method cancels the update, the After event does not run and the form is unfrozen
        /// here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                // Unlike add, there is no finally here, because on success the form must stay
                // frozen until OnFormDataUpdateAfter.
                tempForm.Freeze(true);

                tempUdo = (ITestProperty)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_TestProperty);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // Returning false cancels the update with the document's ErrorDescription. The
                // form is unfrozen at once, because the After event will not run.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                // The form is unfrozen only when tempForm holds a form, since the exception may
                // come from reading CurrentForm.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
            }

        }
        /// <summary>
        /// Relies on tempForm and tempUdo set by OnFormDataUpdateBefore; if that event failed
        /// before assigning them, the calls here fail and the catch unfreezes tempForm only if it
        /// was set. The form is unfrozen and released on both paths, like the other handlers.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
            catch (Exception Ex)
            {
                // The update has already happened at this point, so nothing is cancelled. The
                // error goes to the status bar rather than to SetBubbleEvent.
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }

        }

        /// <summary>
        /// Deletion is allowed only when the document built from the form says CanDelete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITestProperty tempUdo = (ITestProperty)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_TestProperty);

                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A refused delete is cancelled with a message that takes no argument, and the
                    // user data sources are left as they are.
                    if (tempUdo.CanDelete() == false)
                    {
                        base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // The four user data sources are cleared only on the allowed path.
                        SAPbouiCOM.DataSource dataSource = form.DataSources;
                        SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                        SAPbouiCOM.UserDataSource userDataSource_TsGrCod;
                        SAPbouiCOM.UserDataSource userDataSource_TsGrNam;
                        SAPbouiCOM.UserDataSource userDataSource_TsGrRmk;
                        SAPbouiCOM.UserDataSource userDataSource_TsPrUse;

                       
                        userDataSource_TsGrCod = userDataSources.Item("TsGrCodDs");
                        userDataSource_TsGrNam = userDataSources.Item("TsGrNamDs");
                        userDataSource_TsGrRmk = userDataSources.Item("TsGrRmkDs");
                        userDataSource_TsPrUse = userDataSources.Item("TsPrUseDs");
                        try
                        {

                            userDataSource_TsGrCod.ValueEx = "";
                            userDataSource_TsGrNam.ValueEx = "";
                            userDataSource_TsGrRmk.ValueEx = "";
                            userDataSource_TsPrUse.ValueEx = "";
                        }

                        finally
                        {
                            // Only the data-source objects are released here. The form itself is
                            // unfrozen and released by the outer finally.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsPrUse);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsGrRmk);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsGrNam);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource_TsGrCod);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    // An exception while checking or clearing also cancels the delete.
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, a document is filled from the form and then writes its own values
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {

                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty tempUdo;
                    tempUdo = (ITestProperty)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_TestProperty);

                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Writing values back can leave the form marked as modified, and OK mode marks
                    // the freshly loaded record as unchanged. A form in view mode is left alone,
                    // so it does not become editable.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception Ex)
                {
                    // Load errors cannot cancel anything, so they are only shown on the status bar
                    // and registered.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }



        /// <summary>
        /// Only events from forms of type DORBEFEN_TestPrp are handled; every other form type returns
        /// false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The string == here is an exact, case-sensitive ordinal comparison, matching the
                // name given in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
            }
            catch (Exception ex)
            {
                // Any exception is rethrown unchanged to the caller.
                throw;
            }
        }
    }
}
