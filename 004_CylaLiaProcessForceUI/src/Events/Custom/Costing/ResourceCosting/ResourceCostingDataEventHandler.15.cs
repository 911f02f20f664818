/*
 * Handles the data events of the resource costing form by building a resource costing document
 * from the form and checking it before the platform adds, updates or deletes a record. When a
 * check fails or throws, the handler shows an error and cancels the platform operation. An update
 * is split across two calls: the before handler stores the form and document in the tempForm and
 * tempUdo fields and leaves the form frozen on success. The after handler reuses those fields to
 * refresh and unfreeze the form, so it depends on the before handler having run first. After a
 * load, the costs matrix is set editable or read-only from the cost category and an editing
 * switch.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Registers the handler for this form type; HandleEvent applies the same string as a per-event
    /// filter.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Blocks the add when the document rejects the form data or when any step throws; the
        /// finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SapForm = businessObjectInfo.CurrentForm;

            try
            {
                // to prevent user interactions
                SapForm.Freeze(true);

                // Builds a new resource costing document, then fills it with the current form
                // values before it is validated.
                var document = UdoFactoryClass.CreateDocument(
                    string.Empty,
                    ObjectTypes.pf_ResourceCosting_ObjectType
                    ) as IResourceCosting;

                (document as UIUDOBean).LoadFromForm(SapForm);

                // LoadToFormBeforeAdd returns false when the document rejects the data, and
                // ErrorDescription then holds the reason shown to the user.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(SapForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                        document.ErrorDescription);

                    // A false bubble event stops the platform from saving the record.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);

                // The error is both shown on the status bar and registered, so it is not lost if
                // the status bar message is overwritten.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                SapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs after a successful add and clears the header resource name source; any error is
        /// ignored, such as when the source does not exist on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // clear userdatasource ORCTRscNm in document header
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Validates an update and stores the form and document in fields for
        /// OnFormDataUpdateAfter. On success the form stays frozen until that handler unfreezes it;
        /// on every cancel path it is unfrozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigned before anything can throw, so the catch block can still unfreeze it;
                // the null check there covers a null CurrentForm.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);


                tempUdo = UdoFactoryClass.CreateDocument(
                    string.Empty,
                    ObjectTypes.pf_ResourceCosting_ObjectType
                    ) as IResourceCosting;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The question is asked only when the category code is "000" and editing is
                // enabled, because the condition short-circuits. Choosing the second button, the
                // cancel text, returns 2 and aborts the update, while the first button lets
                // validation continue.
                if (tempUdo.U_CostCategoryCode == "000" &&
                    ResourceCostingGuiTools.IsEditingEnabled(string.Empty) &&
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"),
                                                            2, // default button to cancel for safety
                                                            Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"),
                                                            Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")
                                                            ) == 2)
                {
                    // The update is aborted here, so OnFormDataUpdateAfter will not release the
                    // freeze and it has to be released now.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }

                // A false result means the document rejected the changed data, and
                // ErrorDescription holds the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                        tempUdo.ErrorDescription);

                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // The null-conditional covers an exception raised before or while reading
                // CurrentForm.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Reuses tempForm and tempUdo from OnFormDataUpdateBefore, so it relies on that handler
        /// having set them for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adds the "Load" source only if it is missing; when it already exists, the Add call
            // throws and the error is ignored.
            try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Releases the freeze that OnFormDataUpdateBefore left in place after a successful
                // validation.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // Sets "Load" to "1" after the update reload, in contrast to the "0" set in
            // OnFormDataLoadBefore.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; } catch (Exception) { }
        }

        /// <summary>
        /// Cancels the delete when the document refuses it; only an allowed delete clears the
        /// header resource name source.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SapForm = businessObjectInfo.CurrentForm;

            try
            {
                // to prevent user interactions
                SapForm.Freeze(true);

                var document = UdoFactoryClass.CreateDocument(
                    string.Empty,
                    ObjectTypes.pf_ResourceCosting_ObjectType
                    ) as IResourceCosting;

                (document as UIUDOBean).LoadFromForm(SapForm);

                // CanDelete decides from the loaded form data, and on refusal ErrorDescription
                // explains why.
                if (!document.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", document.ErrorDescription);
                    SetBubbleEvent(false);
                }
				else
                {
					// The inner try keeps a missing data source from turning an allowed delete
					// into a cancelled one.
					try
					{
						// clear userdatasource ORCTRscNm in document header
						SapForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
					}
					catch (Exception) { }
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
                SapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0" before a record loads, and creates it with length 5 when reading it
        /// throws.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SapForm = businessObjectInfo.CurrentForm;

            // initiate working data source
            try { SapForm.DataSources.UserDataSources.Item("Load").Value = "0"; }
            catch
            {
                SapForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                SapForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Reloads the form through the document and then sets edit access on the costs matrix for
        /// the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SapForm = businessObjectInfo.CurrentForm;

            try
            {
                // to prevent user interactions
                SapForm.Freeze(true);

                var document = UdoFactoryClass.CreateDocument(
                    string.Empty,
                    ObjectTypes.pf_ResourceCosting_ObjectType
                    ) as IResourceCosting;

                (document as UIUDOBean).LoadFromForm(SapForm);
                (document as UIUDOBean).LoadToForm(SapForm);

                // manage gui access / allow to view mode by default
                if (SapForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // Read-only when the category code is "000" and editing is disabled; for
                    // example, a record with category "100" is always editable here. The -1 mode
                    // argument applies the setting to all form modes.
                    Item tempItem = SapForm.Items.Item("RctCstMtx");

                    if (document.U_CostCategoryCode == "000" &&
                        !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        tempItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(SapForm, false);
                    }
                    else
                    {
                        tempItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(SapForm, true);
                    }

                    // enables navigation using menu arrows
                    SapForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an error, so the form is never left frozen by this handler.
                SapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the form type registered in the attribute reach the other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
    }
}
