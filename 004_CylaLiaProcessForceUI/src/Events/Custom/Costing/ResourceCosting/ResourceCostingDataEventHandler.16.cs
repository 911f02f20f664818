/*
 * Handles SAP Business One data events (add, update, delete and load) for forms of type
 * DORBEFEN_RscCost, which HandleEvent filters for. Most events build a resource costing document
 * object from the form through the factory. They load the form's values into it and let it
 * validate or refill the form; a failed check shows a status bar error and cancels the event with
 * SetBubbleEvent(false). An update is split across two events that share the tempForm and tempUdo
 * fields: the before handler freezes the form and fills tempUdo, and the after handler writes
 * tempUdo back and unfreezes. A "Load" user data source is set to "0" before a load and to "1"
 * after an update.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.TempData;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ActualResource;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Utils;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved. The document object is filled from the form,
        /// and LoadToFormBeforeAdd decides whether the add may go ahead; when it returns false, its
        /// reason is read from ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen during the work and is unfrozen in the finally block,
                    // whether the add is allowed, rejected or throws.
                    tempForm.Freeze(true);

                    // The document is cast with as, so a factory result that is not
                    // IResourceCosting leaves tempUdo null. The next call then throws, and the
                    // catch below turns that into a cancelled add.
                    IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    tempUdo.LoadFromForm(tempForm);

                    if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, clears the ORCTRscNm user data source; any exception from the
        /// lookup or the assignment is swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch (Exception ex) { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler keeps the form and document in the shared tempForm
        /// and tempUdo fields so OnFormDataUpdateAfter can reuse them. When the update is allowed,
        /// the form is left frozen for that handler to unfreeze.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // Records with cost category code "000" need a confirmation only while editing
                    // is enabled; other categories go straight to the check below.
                    if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled())
                    {
                        // MessageBox returns the 1-based index of the pressed button, and Cancel
                        // (2) is the default. A result of 2 unfreezes the form and cancels the
                        // update before LoadToFormBeforeUpdate runs.
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion")
                            , 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                        {
                            tempForm.Freeze(false);
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                    // Reached after a confirmation or when none is needed; a false result cancels
                    // the update with the document's ErrorDescription and releases the freeze.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the update. The form is unfrozen on this path,
                    // because OnFormDataUpdateAfter does not run for a cancelled update.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works on the tempForm and tempUdo fields set by OnFormDataUpdateBefore, not on
        /// businessObjectInfo, so it depends on that handler having run for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from adding the Load source, such as when it already exists,
                    // is ignored, so the assignment at the end works either way.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {

                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path, releasing
                    // the freeze taken in OnFormDataUpdateBefore.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Load becomes "1" only after the form has been refilled; a failure here is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex)
                {

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the document object whether the record can be deleted. If it can, ORCTRscNm is
        /// cleared and the delete proceeds; if not, the delete is cancelled with the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    tempUdo.LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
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
                        catch (Exception ex) { }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // If the Item lookup throws, the source is treated as missing, created with
                    // length 5 and then set; a failure inside this catch is not handled and
                    // propagates.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the document is rebuilt from the form and written back with
        /// LoadToForm, and then the costs matrix editability is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                    tempUdo.LoadFromForm(tempForm);

                    tempUdo.LoadToForm(tempForm);

                    // In view mode the matrix settings and the form mode are left as they were
                    // after loading.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Item matrix = tempForm.Items.Item("RctCstMtx");
                        // Category "000" becomes read-only unless editing is enabled; every other
                        // category, and "000" with editing enabled, gets an editable matrix. This
                        // is the same condition that decides whether OnFormDataUpdateBefore asks
                        // for confirmation.
                        if (tempUdo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled())
                        {
                            // The mode mask -1 applies the setting to all form modes, and
                            // SetCostsMatrix receives the same editable flag.
                            matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            ResourceCostingGuiTools.SetCostsMatrix(tempForm, false);
                        }
                        else
                        {
                            matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            ResourceCostingGuiTools.SetCostsMatrix(tempForm, true);
                        }

                        // OK mode is set last, after the values have been written to the form, so
                        // the loaded record is shown as unchanged.
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // A load error is only reported and registered; unlike the before handlers,
                    // nothing is cancelled here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_RscCost are handled by this class.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
