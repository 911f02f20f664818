/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_Substitute" form by
 * copying the form's values into a Substitute UDO object and letting that object check them and
 * write back to the form. Each "Before" handler builds the UDO from the form and cancels the event
 * with a translated message when the UDO rejects it or an exception is thrown. The matching
 * "After" handler then passes the outcome to that same UDO. The UDO is kept in the shared
 * temporaryUdo field between the two halves, and update and delete also keep the form in
 * temporaryForm, so each After handler relies on its Before handler having run first. Forms are
 * frozen while the handlers work and are released as COM objects when finished.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh UDO from the form values and asks it to prepare the form for adding. A
        /// false result cancels the add, and the UDO's ErrorDescription goes into the message. The
        /// UDO stays in temporaryUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(currentForm, true);

                if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally
            {
                // Runs on every path, including a cancelled add or an exception, so the form is
                // never left frozen or unreleased by this handler.
                currentForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the UDO stored by OnFormDataAddBefore. Errors are logged and
        /// shown in the status bar, but they no longer cancel anything at this point.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);

            }

            // Kept in its own try so that ItemName is cleared even when AfterAdd threw. Any
            // failure while setting it is ignored.
            try
            {
                currentForm.DataSources.UserDataSources.Item("ItemName").ValueEx = "";
            }
            catch { }
            finally { Core.DI.Tools.Memory.ReleaseComObject(currentForm); }
        }


        /// <summary>
        /// Unlike the add path, the form is kept in temporaryForm and stays frozen when the update
        /// goes ahead. OnFormDataUpdateAfter unfreezes and releases it. Only the failure paths
        /// unfreeze it here, just before the event is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);

                // Copies the form's BOM configurations into the UDO so that it holds them when
                // LoadToFormBeforeUpdate runs.
                Data.SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }

            }
            catch (System.Exception e)
            {
                temporaryForm.Freeze(false);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));

            }
        }
        /// <summary>
        /// Reports the result to the UDO from OnFormDataUpdateBefore, reloads its data into the
        /// form, and sets "Load" to "2". The finally unfreezes and releases the form that was
        /// stored by the Before handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (temporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as API.Core.UIUDOBean).LoadToForm(temporaryForm);
                // If reading the "Load" user data source throws, it is created as a short number
                // of size 5 and then set to "2".
                try
                {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "2";
                }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "2";
                }
            }
            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }



        /// <summary>
        /// The outer catch covers failures in getting the form or creating the UDO; these are
        /// logged and shown but do not cancel the delete. Inside, a UDO whose CanDelete returns
        /// false, or any exception, cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);

                try
                {
                    temporaryForm.Freeze(true);
                    (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm);


                    if (!temporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    }
                    else
                    {
                        try
                        {
                            // BOM configurations are cleared only when deletion is allowed. Errors
                            // here are swallowed so that they cannot cancel the delete.
                            Data.SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                        }
                        catch { }
                    }
                }
                catch (System.Exception e)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));

                }
                finally
                {
                    // Unfreezes the form whatever the outcome, but the form stays in temporaryForm
                    // for OnFormDataDeleteAfter to release.
                    temporaryForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);

            }
        }

        /// <summary>
        /// Passes ActionSuccess to the UDO stored by OnFormDataDeleteBefore, then unfreezes and
        /// releases temporaryForm even if that call threw.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

            }

            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Uses a local UDO instead of temporaryUdo, so a load does not overwrite the state shared
        /// by the Before/After pairs. After refreshing the form, it clears the BOM configurations,
        /// logs and displays any error, and always releases the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                API.Documents.Inventory.Substitute.ISubstitute udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Substitute);
                (udo as API.Core.UIUDOBean).LoadFromForm(currentForm);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(currentForm);

                Data.SubstituteDataManager.ClearBomConfigurations(currentForm);

            }
            catch (System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_Substitute" are handled. Events from any other form type are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
