/*
 * Handles form data events for the "DORBEFEN_RscCost" form, checking and reloading its resource
 * costing document around add, update, delete and load. Each handler gets an IResourceCosting from
 * the factory and fills it from the form with LoadFromForm, then either validates it or writes it
 * back. A failed check shows a status bar error and calls SetBubbleEvent(false) to stop the
 * action. An update spans two calls: OnFormDataUpdateBefore stores the form and document in
 * tempForm and tempUdo and leaves the form frozen, and OnFormDataUpdateAfter reloads from them and
 * unfreezes. A "Load" user data source is set to "0" before a load and to "1" after an update.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new resource costing before it is added. LoadToFormBeforeAdd returns false
        /// when the document rejects the form's data; its ErrorDescription is then shown and the
        /// add is stopped.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops repainting while the document reads and writes the form. The
                    // finally block unfreezes the form on every path, including the early return.
                    form.Freeze(true);
                    var costRate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCost) as IResourceCosting;
                    ((UIUDOBean)costRate).LoadFromForm(form);
                    if (!((UIUDOBean)costRate).LoadToFormBeforeAdd(form))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", costRate.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (System.Exception e)
                {
                    // An exception during the check is shown and registered, and it also cancels
                    // the add, so an unexpected failure does not let the record be saved.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After an add, clears the "ORCTRscNm" user data source. A failure here is swallowed, so
        /// it cannot disturb the completed add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks an update and keeps the form and document in tempForm and tempUdo.
        /// OnFormDataUpdateAfter reads both fields, so this method must run first in the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // On the success path this freeze is released by OnFormDataUpdateAfter. Each
                    // cancelling path below unfreezes the form itself before returning.
                    tempForm.Freeze(true);
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCost) as IResourceCosting;
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                    // Category code "000" asks for confirmation only while
                    // ResourceCostingGuiTools.IsEditingEnabled returns true. Other codes go
                    // straight to the update check.
                    if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        // The box offers OK and Cancel with the second button as default. A result
                        // of 2 means Cancel, which unfreezes the form and stops the update.
                        var result = Core.Connection.ConnectionHolder.Application.MessageBox(
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2,
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"),
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"));
                        if (result == 2)
                        {
                            tempForm.Freeze(false);
                            SetBubbleEvent(false);
                            return;
                        }
                    }

                    // LoadToFormBeforeUpdate returns false when the document rejects the change.
                    // Its ErrorDescription is shown and the update is stopped.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        tempForm.Freeze(false);
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (System.Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    // If an exception happens here, the freeze set above is released in this
                    // method because the update is vetoed.
                    SetBubbleEvent(false);
                    // The null-conditional covers an exception thrown before tempForm was
                    // assigned.
                    tempForm?.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back to the form and ends the freeze
        /// started there. The form is unfrozen whether LoadToForm succeeds or throws.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates the "Load" user data source if the form lacks it. When the source
                    // already exists the add throws, and the empty catch ignores it.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                    tempForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }

                try
                {
                    // "Load" is set to "1" only after the reload attempt and unfreeze, whether or
                    // not LoadToForm succeeded.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the document whether the record may be deleted. If CanDelete returns false, its
        /// ErrorDescription is shown and the delete is stopped; otherwise "ORCTRscNm" is cleared
        /// before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var costRate = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCost) as IResourceCosting;
                    ((UIUDOBean)costRate).LoadFromForm(form);
                    if (!costRate.CanDelete())
                    {
                        Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", costRate.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                    else
                    {
                        try
                        {
                            // Clearing is best effort, so a missing data source does not block a
                            // delete that CanDelete allowed.
                            form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    // The finally block still unfreezes the form after this return.
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record loads. If Item throws because the source is absent,
        /// the source is created with length 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the document from the form, writes it back with
        /// LoadToForm and decides whether the costs matrix can be edited.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var rCost = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RscCost) as IResourceCosting;
                    ((UIUDOBean)rCost).LoadFromForm(form);
                    ((UIUDOBean)rCost).LoadToForm(form);

                    // View mode is left unchanged. In any other mode the matrix editability is set
                    // and the form is put back into OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        var gridMain = form.Items.Item("RctCstMtx");

                        // Category "000" locks the "RctCstMtx" item and the costs matrix unless
                        // ResourceCostingGuiTools.IsEditingEnabled returns true. All other cases
                        // make both editable.
                        if (rCost.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                        {
                            gridMain.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            ResourceCostingGuiTools.SetCostsMatrix(form, false);
                        }
                        else
                        {
                            gridMain.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            ResourceCostingGuiTools.SetCostsMatrix(form, true);
                        }

                        // Returns the form to OK mode after LoadToForm and the matrix settings
                        // have written to it.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception e)
                {
                    // A load error is reported and registered without calling
                    // SetBubbleEvent(false), unlike the before handlers.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Limits this handler to events whose FormTypeEx equals "DORBEFEN_RscCost", the same type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch
            {
                throw;
            }
        }
    }

}
