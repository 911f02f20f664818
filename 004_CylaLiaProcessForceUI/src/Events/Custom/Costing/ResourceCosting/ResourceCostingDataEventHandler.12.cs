/*
 * Handles the data events of the "DORBEFEN_RscCost" form, the Resource Costing screen. For each
 * add, update, delete or load, it builds a resource-costing document object from the factory and
 * fills it from the form. It then validates the record or writes it back to the form, and cancels
 * the operation with a status-bar error when something fails. The update pair must run in order:
 * OnFormDataUpdateBefore stores the form and document in the shared tempForm and tempUdo and
 * leaves the form frozen. OnFormDataUpdateAfter reuses them, reloads the form and unfreezes it.
 */
using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;


using PostSharp.Patterns.Diagnostics;


using SAPbouiCOM;



using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new record before it is saved. The document object is built from the current
        /// form values, and LoadToFormBeforeAdd decides whether the add may go on. A false result
        /// or any exception cancels the add and shows the document's error text or the exception
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);

                IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceCost) as IResourceCosting;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, including cancellation, so the form is never left frozen by
                // this handler.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the ORCTRscNm user data source after a successful add. The empty catch
                // ignores failures such as the source not existing on the form.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = String.Empty;
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this stores the form and document in the tempForm
        /// and tempUdo fields rather than locals, because OnFormDataUpdateAfter uses them. On the
        /// success path the form stays frozen until that handler runs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try

            {
                tempForm = businessObjectInfo.CurrentForm;
                
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceCost) as IResourceCosting;
                tempUdo.LoadFromForm(tempForm);
                // Asks for confirmation only when the cost category code is "000" and
                // ResourceCostingGuiTools.IsEditingEnabled returns true. The message box's second
                // button is Cancel, so a return value of 2 unfreezes the form and cancels the
                // update before any validation runs.
                if (tempUdo.U_CostCategoryCode == "000"
                    && API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.IsEditingEnabled()
                    && CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(
                        Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion")
                        , 2,
                        Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"),
                        Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")
                    ) == 2)
                {
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
                // Validation failure also unfreezes the form here, since no finally block covers
                // this method.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e) 
            {
                // The null check covers an exception thrown before tempForm is assigned, for
                // example when reading CurrentForm fails.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on the tempForm and tempUdo stored by OnFormDataUpdateBefore. The document
        /// loaded before the update is written back to the form, and the form is unfrozen whether
        /// or not LoadToForm succeeds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" throws if the source already exists, for example after
                // OnFormDataLoadBefore created it. The empty catch lets the handler go on.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {

                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);

            }

            try
            {
                // Sets "Load" to "1" only after LoadToForm has run, so the flag marks that the
                // reload has been attempted.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Before a delete, CanDelete on a document loaded from the form decides whether the delete
        /// may go on. When it is refused or an exception occurs, the delete is cancelled. When it
        /// is allowed, ORCTRscNm is cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);

                IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceCost) as IResourceCosting;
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
                        tempForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = String.Empty;
                    }
                    catch (Exception)
                    {

                    }


                }


            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record loads. If the Item lookup throws because the source
        /// is missing, the source is created with length 5 and then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and written back to it. When
        /// the form is not in view mode, the RctCstMtx matrix is made read-only if the cost
        /// category code is "000" and editing is not enabled, and editable otherwise.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;


            try
            {
                tempForm.Freeze(true);
                IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceCost) as IResourceCosting;
                tempUdo.LoadFromForm(tempForm);
                tempUdo.LoadToForm(tempForm);
                
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                { 
                    var itm = tempForm.Items.Item("RctCstMtx");
                    if (tempUdo.U_CostCategoryCode == "000"
                        && !API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.IsEditingEnabled())
                    {
                        itm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.SetCostsMatrix(tempForm, false);
                    }else {
                        itm.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        API.Documents.Costing.ResourceCosting.ResourceCostingGuiTools.SetCostsMatrix(tempForm, true);
                    }
                    // Forces OK mode after LoadToForm and the matrix changes, so the freshly
                    // loaded record is not left in another mode by those writes.
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch(Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_RscCost" are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }

    }
}
