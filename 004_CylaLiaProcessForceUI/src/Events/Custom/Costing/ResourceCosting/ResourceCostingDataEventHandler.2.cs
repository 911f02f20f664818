/*
 * Handles the data events of forms whose type is "DORBEFEN_RscCost" by building a resource costing
 * document from the form and letting it check or reload the form's data. Before an add, update or
 * delete, a failed check or an exception shows a status bar error and cancels the event with
 * SetBubbleEvent(false). An update is split over two calls that share the tempForm and tempUdo
 * fields: the Before handler fills them and leaves the form frozen, and the After handler writes
 * the document back and unfreezes it. A "Load" user data source is set to "0" before each record
 * load and to "1" after an update's reload.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new record before it is saved; the form is frozen while the document is built
        /// and always unfrozen in the finally block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is created with an empty key, then filled from the form.
                // LoadToFormBeforeAdd returns false when the add must not go on, and
                // ErrorDescription then holds the reason shown to the user.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // An exception is both shown on the status bar and registered, and it also cancels
                // the add.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful add, the ORCTRscNm user data source is cleared; any exception here is
        /// caught and not reported.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// On the success path the form is not unfrozen here; OnFormDataUpdateAfter unfreezes
        /// tempForm, so the two handlers must run as a pair.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The confirmation box opens only when the category code is "000" and
                // IsEditingEnabled returns true, because && stops at the first false test.
                // MessageBox returns the 1-based button number, so 2 means the user chose Cancel
                // and the update is stopped.
                if (tempUdo.U_CostCategoryCode == "000" &&
                    ResourceCostingGuiTools.IsEditingEnabled(string.Empty) &&
                    ConnectionHolder.Application.MessageBox(
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"),
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                {
                    // This path returns before OnFormDataUpdateAfter would run, so the form has to
                    // be unfrozen here.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
                
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The null check covers the case where no form has been stored in tempForm.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the updated document held in tempUdo back to tempForm after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Tries to create "Load" with length 1; if Add throws, for example because the
                // source already exists, the error is ignored and the later lookup uses the
                // existing source.
                tempForm.DataSources.UserDataSources.Add("Load",
                    SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,
                    1);
            }
            catch (Exception ex)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // There is no finally block, so both branches unfreeze the form themselves.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Marks the update's reload as done; OnFormDataLoadBefore sets the value back to
                // "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Asks the document whether the record can be deleted and cancels the delete with its
        /// ErrorDescription when CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // ORCTRscNm is cleared only when the delete is allowed; an error here does
                        // not cancel the delete.
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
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

        /// <summary>
        /// Sets "Load" to "0" before a record is read. If Item throws because the source does not
        /// exist, it is created with length 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch(Exception ex)
            {
                form.DataSources.UserDataSources.Add("Load",
                        SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,
                        5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Form values are read into the document and then written back with LoadToForm, so
                // the form shows what the document produces from them.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCost) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // In view mode the matrix settings and the form mode are left as they are.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    var editingEnableItem = form.Items.Item("RctCstMtx");
                    // The matrix RctCstMtx is locked only for category "000" when editing is not
                    // enabled; any other code, or "000" with editing enabled, makes it editable.
                    if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        editingEnableItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable,
                            -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        editingEnableItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable,
                            -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);

                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }

                    // The mode is set to OK after the matrix changes, so the loaded record starts
                    // out unchanged.
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }


            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the same form type named in the EnableEvent attribute;
        /// other forms are not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
