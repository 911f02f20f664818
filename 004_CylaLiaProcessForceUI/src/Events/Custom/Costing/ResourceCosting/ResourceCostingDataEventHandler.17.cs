/*
 * Validates and syncs a resource costing document on its SAP Business One form when the form adds,
 * updates, deletes or loads data. HandleEvent limits the handler to forms of type
 * DORBEFEN_RscCost. Each handler builds a resource costing object from the factory, fills it from
 * the form with LoadFromForm, and asks it to validate or write back. A failed check shows a status
 * bar error and vetoes the event with SetBubbleEvent(false). The update pair shares tempForm and
 * tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new document is saved, and cancels the add when the resource costing
        /// object rejects the form's data.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ersUdoResourceCosting) as IResourceCosting;
                    (obj as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returns false on a validation failure, and the object's
                    // ErrorDescription holds the reason shown to the user.
                    if (!(obj as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", obj.ErrorDescription);
                        // Passing false stops SAP Business One from carrying on with the add.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The finally block unfreezes the form on every path, including the veto and
                    // exception paths, so the form never stays frozen.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Blanks the ORCTRscNm user data source after a successful add, and ignores
                    // any error if that source is absent from the form.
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
        /// Unlike the add and delete handlers, this one has no finally block. On success it leaves
        /// the form frozen and keeps the form and object in fields, and OnFormDataUpdateAfter
        /// unfreezes the form. Each early exit unfreezes the form itself.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ersUdoResourceCosting) as IResourceCosting;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // A confirmation box appears only when the cost category is "000" and editing
                    // is enabled, because && stops at the first false condition. MessageBox
                    // returns the 1-based index of the pressed button, so 2 means Cancel and the
                    // update is vetoed.
                    if(tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                    {
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }

                    // A false result means validation failed, so the form is unfrozen here before
                    // the error is shown, since no finally block does it.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    // tempForm is checked for null because the exception may come before the form
                    // was assigned.
                    if (tempForm != null)
                        tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on tempForm and tempUdo set by OnFormDataUpdateBefore for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Tries to create the Load flag with length 1. If the flag already exists, Add
                    // throws and the empty catch ignores it.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }

                // Writes the object's state back into the form, then ends the freeze that
                // OnFormDataUpdateBefore began. The catch also unfreezes so a failure still
                // releases the form.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch(System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Sets Load to "1" after the update, while OnFormDataLoadBefore resets it to
                    // "0".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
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
        /// Asks the costing object whether the document may be deleted, and vetoes the delete if
        /// not.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ersUdoResourceCosting) as IResourceCosting;
                    (obj as UIUDOBean).LoadFromForm(form);

                    if (!obj.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", obj.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // Clears the resource name field only after deletion is allowed; a
                            // missing data source is ignored.
                            form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the Load flag to "0" before a record loads into the form.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Item throws when no Load data source exists yet. The catch then adds one of
                    // length 5 and sets it to "0", so after this step the flag always exists.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, refreshes the form from the costing object and sets whether the
        /// costs matrix can be edited.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ersUdoResourceCosting) as IResourceCosting;
                    (obj as UIUDOBean).LoadFromForm(form);
                    (obj as UIUDOBean).LoadToForm(form);

                    // View mode is skipped, so a read-only form keeps its editability and mode
                    // unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Item item = form.Items.Item("RctCstMtx");

                        // Category "000" locks the matrix unless editing is enabled; every other
                        // category, or "000" with editing enabled, unlocks it.
                        // SetAutoManagedAttribute sets the item's editable state, and
                        // SetCostsMatrix sets the matrix itself to match.
                        if(obj.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                        {
                            item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            ResourceCostingGuiTools.SetCostsMatrix(form, false);
                        }
                        else
                        {
                            item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            ResourceCostingGuiTools.SetCostsMatrix(form, true);
                        }

                        // Writing values back with LoadToForm can move the form out of OK mode.
                        // Setting OK mode here makes a freshly loaded record show as unchanged.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only DORBEFEN_RscCost forms are handled, and the EnableEvent attribute names the
                // same form type.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
