/*
 * Handles the SAP Business One form data events of the Substitute form. Before an add or update it
 * builds a Substitute object from the form, copies BOM configurations into it and lets it prepare
 * the form, cancelling the event with a translated message when it returns false; before a delete
 * it asks CanDelete. The temporaryUdo field carries that object from each Before handler to the
 * matching After handler, which passes it ActionSuccess. For update and delete, temporaryForm
 * likewise carries the form, which the After handler releases, so each Before must precede its
 * After on the same instance. After a load, a local object formats the form and BOM configurations
 * are cleared.
 */
using System.Windows.Forms;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Form is released in the finally block, so only temporaryUdo survives this handler
            // for OnFormDataAddAfter.
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                // A fresh object is created for each add, replacing whatever an earlier event left
                // in temporaryUdo.
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);

                (this.temporaryUdo as API.Core.UIUDOBean).LoadFromForm(Form, true);
                // BOM configurations are copied after LoadFromForm, so they are part of the object
                // before LoadToFormBeforeAdd runs.
                Data.SubstituteDataManager.DropBomConfigurationsToUdo(Form, temporaryUdo);
                // A false result means the object rejected the add; setting the bubble event to
                // false cancels it and shows ErrorDescription inside the translated
                // SubstituteAddError message.
                if (!(this.temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(Form))
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", (temporaryUdo.ErrorDescription)));

            }
            catch (System.Exception ex)
            {
                // Any exception while preparing is logged and also cancels the add.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawing even when the add is cancelled or
                // an exception is thrown.
                Form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(Form);
            }

        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // temporaryUdo is the object built in OnFormDataAddBefore; ActionSuccess tells it
                // whether the add went through.
                try
                {
                    (this.temporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // The add has already happened, so failures here are only logged and shown on
                    // the status bar.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }
                finally
                {
                    // The ItemName user data source is emptied whether or not AfterAdd succeeded;
                    // any error while doing so is swallowed so the form is still released below.
                    try
                    {
                        SAPbouiCOM.DataSource dt = form.DataSources;
                        SAPbouiCOM.UserDataSources uds = dt.UserDataSources;
                        SAPbouiCOM.UserDataSource udsItem = null;
                        try
                        {
                            udsItem = uds.Item("ItemName");
                            udsItem.ValueEx = "";
                        }
                        finally
                        {
                            // udsItem stays null if Item throws, so only an obtained source is
                            // released.
                            if (udsItem != null)
                                Core.DI.Tools.Memory.ReleaseComObject(udsItem);
                            Core.DI.Tools.Memory.ReleaseComObject(uds);
                            Core.DI.Tools.Memory.ReleaseComObject(dt);
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Unlike the add path, the form is kept in temporaryForm and left frozen on
                    // success; OnFormDataUpdateAfter unfreezes and releases it after writing the
                    // object back.
                    temporaryForm = businessObjectInfo.CurrentForm;
                    temporaryForm.Freeze(true);
                    temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);
                    (this.temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                    Data.SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                    // On rejection the update is cancelled, and the form is unfrozen and released
                    // here instead of being left for OnFormDataUpdateAfter.
                    if (!(this.temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                    {
                        temporaryForm.Freeze(false);
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", (temporaryUdo.ErrorDescription)));
                        Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions take the same path as a rejection: unfreeze, log, cancel with
                    // SubstituteUpdateError, release.
                    temporaryForm.Freeze(false);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterUpdate receives the success flag first, then LoadToForm writes the object
                // into the form held since OnFormDataUpdateBefore.
                try
                {
                    (this.temporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (this.temporaryUdo as API.Core.UIUDOBean).LoadToForm(temporaryForm);

                    // The Load user data source ends up holding "2" either way: Item throws when
                    // it is missing, and the catch below adds it as a short number of length 5 and
                    // sets the same value.
                    try
                    {
                        //Case when Load UDS was already created      
                        SAPbouiCOM.DataSource Source = temporaryForm.DataSources;
                        SAPbouiCOM.UserDataSources UserSources = Source.UserDataSources;
                        SAPbouiCOM.UserDataSource User = null;
                        try
                        {
                            User = UserSources.Item("Load");
                            User.ValueEx = "2";
                        }
                        finally
                        {
                            if (User != null)
                                Core.DI.Tools.Memory.ReleaseComObject(User);
                            Core.DI.Tools.Memory.ReleaseComObject(UserSources);
                            Core.DI.Tools.Memory.ReleaseComObject(Source);
                        }
                    }
                    catch (System.Exception)
                    {
                        //Case when Load UDS does not exist
                        SAPbouiCOM.DataSource Source = temporaryForm.DataSources;
                        SAPbouiCOM.UserDataSources UserSources = Source.UserDataSources;
                        try
                        {
                            // Add is called through the IUserDataSources interface; the new source
                            // is released right after its value is set.
                            SAPbouiCOM.UserDataSource User = (UserSources as SAPbouiCOM.IUserDataSources).Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                User.ValueEx = "2";
                            }
                            finally
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(User);
                            }
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(UserSources);
                            Core.DI.Tools.Memory.ReleaseComObject(Source);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // The update has already happened, so errors from AfterUpdate, LoadToForm or
                    // the Load source are only reported.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
                }
                finally
                {
                    // On the update path this is where the form frozen in OnFormDataUpdateBefore
                    // is finally unfrozen and released.
                    temporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in temporaryForm so OnFormDataDeleteAfter can release it when
                // the delete goes ahead.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);
                // cancelled starts true, so a rejection or an exception before the CanDelete check
                // leads the finally block to release the form at once.
                bool cancelled = true;
                try
                {
                    temporaryForm.Freeze(true);
                    (this.temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm);

                    // Unlike add and update, no BOM configurations are dropped into the object;
                    // CanDelete alone decides whether the delete proceeds.
                    if (!temporaryUdo.CanDelete())
                    {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    }
                    else
                    {
                        cancelled = false;
                        try
                        {
                            // BOM configurations are cleared only once the delete is allowed; a
                            // failure here is ignored and does not stop the delete.
                            Data.SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                        }
                        catch (System.Exception)
                        {

                        }
                    }

                }
                catch (System.Exception ex)
                {
                    // An exception leaves cancelled true, so the form is released in the finally
                    // block and the delete is cancelled with SubstituteDeleteError.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
                }
                finally
                {
                    // Only the freeze is lifted here; temporaryForm is kept for
                    // OnFormDataDeleteAfter, which releases it, unless the delete is cancelled.
                    temporaryForm.Freeze(false);
                    if (cancelled)
                        Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterDelete receives the success flag on the object built in
                // OnFormDataDeleteBefore.
                try
                {
                    (this.temporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore; this releases the
                    // reference kept there.
                    temporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // A local object is used, so a load leaves temporaryUdo and temporaryForm of a
                    // pending add, update or delete untouched.
                    API.Documents.Inventory.Substitute.ISubstitute temp = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);
                    temp.LoadFromForm(form);
                    temp.LoadToFormAfterLoad(form);
                    // BOM configurations are cleared only after LoadToFormAfterLoad has written
                    // the loaded record to the form.
                    Data.SubstituteDataManager.ClearBomConfigurations(form);
                }
                catch (System.Exception ex)
                {
                    // Load errors are logged and displayed in one call rather than cancelling
                    // anything.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Limits these handlers to forms whose type is "DORBEFEN_Substitute", the same value named in
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            // The comparison is exact and case-sensitive; any other form type, including a null
            // one, is skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
