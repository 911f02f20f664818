/*
 * Handles data events of the resource costing form. Before an add, update or delete, it builds a
 * resource costing document from the form and runs its checks, cancelling the action with a
 * status-bar error if they fail. After a load, it refreshes the form and sets whether the costs
 * matrix is editable. Add, delete and load each create their own document, but the update pair
 * shares tempForm and tempUdo. A "Load" user data source serves as a flag: it is set to "0" before
 * each load and to "1" after an update.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Reads the new record into a fresh document, and LoadToFormBeforeAdd decides whether the
        /// add may continue. Any exception is also shown and registered, and refuses the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes form values, and the
                // finally block unfreezes on every path.
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if ((tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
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
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful add, the ORCTRscNm user data source is emptied. If that source is
        /// missing, the exception is ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Unlike add, this stores the form and document in the shared tempForm and tempUdo members
        /// for OnFormDataUpdateAfter. On success the form is left frozen, and only the cancel,
        /// failure and exception paths unfreeze it here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // For cost category "000" with editing enabled, the user must confirm first.
                // MessageBox returns the 1-based index of the pressed button, and button 2 (the
                // Cancel text) is the default, so a result of 2 cancels the update.
                if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                {
                    int confirmResult = Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "");
                    if (confirmResult == 2)
                    {
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }
                }

                // The document checks run only after any confirmation. On failure the form is
                // unfrozen before the error is shown.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // The null check covers the case where tempForm was not assigned before the
                // exception.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Relies on tempForm and tempUdo set by OnFormDataUpdateBefore, so it must follow that
        /// handler for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" throws if it already exists, which it does once
                // OnFormDataLoadBefore has run, so the exception is ignored and the existing
                // source is kept.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            // Writes the saved document back to the form, then unfreezes the form left frozen by
            // OnFormDataUpdateBefore on both the normal path and the error path.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // "1" marks that the form was refilled after an update. OnFormDataLoadBefore
                // resets it to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// CanDelete decides whether the record may be removed, and only then is ORCTRscNm emptied.
        /// A refusal or an exception shows the error and cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (tempUdo.CanDelete() == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        tempForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet, so the catch creates it with size 5
                // and then sets the same "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Reads the loaded record into a document and writes it straight back with LoadToForm, so
        /// the form shows what the document produces from that data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Item matrixItem = tempForm.Items.Item("RctCstMtx");
                    // The matrix is made read-only in all modes (-1) only when the category is
                    // "000" and editing is disabled. For example, "000" with editing enabled, or
                    // any other category, leaves it editable.
                    if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty) == false)
                    {
                        matrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(tempForm, false);
                    }
                    else
                    {
                        matrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(tempForm, true);
                    }
                    // Setting OK mode presents the just-loaded record as unmodified after the
                    // writes above.
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Although the class is registered for "DORBEFEN_RscCost", this check still filters each
            // event by its form type. Events from other forms are not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
