/*
 * Runs the add, update, delete and load data events of the resource costing form. Each handler
 * that inspects data builds a fresh resource costing document from the factory, fills it from the
 * form with LoadFromForm, and lets it check or rewrite the form; a failed check shows a status bar
 * error and cancels the event with SetBubbleEvent(false). The update pair shares the fields
 * tempForm and tempUdo, and the form frozen in OnFormDataUpdateBefore is only unfrozen by the
 * after handler or by the before handler's own exit paths. A user data source named "Load" is set
 * to "0" before a load and to "1" after an update reload.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    using API.Core;
    using API.Core.Factory;
    using API.Documents.Costing.ResourceCosting;
    using Core.Connection;
    using Core.Exceptions;
    using Core.Translations;
    using Core.UDO;
    using Core.UI.Attributes;
    using Core.UI.Events;
    using Core.UI.Tools;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a document from the current form contents and asks it to prepare the form for
        /// adding; a false result or any exception cancels the add, and the finally block unfreezes
        /// the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // A new document is created on each call, so no state from earlier events
                    // leaks in; the casts assume the factory returns an object that implements
                    // both IResourceCosting and UIUDOBean.
                    IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    (costing as UIUDOBean).LoadFromForm(form);
                    if (!(costing as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", costing.ErrorDescription);
                        // Cancelling the bubble stops the add from being written, and the
                        // document's ErrorDescription tells the user why.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // The outer try only rethrows, so an error while reading CurrentForm reaches the
                // caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // After a successful add the "ORCTRscNm" user data source is emptied; if the
                    // source is missing the exception is swallowed and the add still counts as
                    // done.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in fields because OnFormDataUpdateAfter reloads this same form from
                    // this same document.
                    tempForm = businessObjectInfo.CurrentForm;
                    // On the success path the form is left frozen here; OnFormDataUpdateAfter
                    // releases it after reloading.
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Confirmation is asked only when the cost category is "000" and editing is
                    // enabled; answering with button 2 (the Cancel caption) unfreezes the form and
                    // aborts the update, since this method has no finally block.
                    if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                        {
                            tempForm.Freeze(false);
                            SetBubbleEvent(false);
                            return;
                        }
                    }

                    // A false result from LoadToFormBeforeUpdate blocks the save and unfreezes the
                    // form here.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds the "Load" source with size 1 in case it is absent; if it already
                    // exists the add throws and the error is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }
                // Reloads the form from the document captured before the update, then unfreezes;
                // errors are reported but do not cancel the already finished update.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // Marks the reload as done; OnFormDataLoadBefore sets the flag back to "0"
                    // before the next load.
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
        /// Deletion is allowed only when the document built from the form says CanDelete; otherwise
        /// the reason is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    (costing as UIUDOBean).LoadFromForm(form);
                    if (!costing.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", costing.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // The resource name source is cleared only when the delete goes ahead,
                            // and a missing source is ignored.
                            form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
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
        /// Resets the "Load" flag to "0" before each load; if Item throws because the source does
        /// not exist yet, it is created with size 5 and then set.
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
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the form from a document read off the form itself, then sets matrix editability
        /// from the cost category; errors are reported without cancelling the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IResourceCosting costing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    (costing as UIUDOBean).LoadFromForm(form);
                    (costing as UIUDOBean).LoadToForm(form);

                    // In view mode neither the matrix editability nor the form mode is touched.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        var itm = form.Items.Item("RctCstMtx");
                        // For example, category "000" with editing disabled makes "RctCstMtx" read
                        // only in every mode (-1), while any other category, or "000" with editing
                        // enabled, makes it editable.
                        if (costing.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                        {
                            itm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            ResourceCostingGuiTools.SetCostsMatrix(form, false);
                        }
                        else
                        {
                            itm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            ResourceCostingGuiTools.SetCostsMatrix(form, true);
                        }
                        // Forced to OK mode so that the changes made while loading do not leave
                        // the form marked as modified.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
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
                // This handler only reacts to events from forms of type "DORBEFEN_RscCost".
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
