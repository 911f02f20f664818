/*
 * Validates an item-ingredient form against its business object around SAP Business One data
 * events and keeps the two in step. HandleEvent limits the handler to forms of type
 * DORBEFEN_ItmIgdData. Each before-event builds a fresh ItemIngredients document from the form,
 * and it cancels the action with SetBubbleEvent(false) when a check fails or throws. The update
 * pair shares the form and document through instance members: OnFormDataUpdateBefore freezes the
 * form and fills them, and OnFormDataUpdateAfter writes the document back and unfreezes, so the
 * after-event relies on the before-event having run first.
 */
using System;
using CylaLia.Core.Custom;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a document from the form's current values and lets LoadToFormBeforeAdd decide
        /// whether the add may proceed; a false result or any exception stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the document reads and writes the form; the
                // finally block always unfreezes, whether the add is allowed, refused or throws.
                tempForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredients) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm) == false)
                {
                    // The document's ErrorDescription carries the reason the add was refused.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one keeps the form and document in instance
        /// members instead of locals, so OnFormDataUpdateAfter can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen here; OnFormDataUpdateAfter unfreezes it after
                // writing the document back. Only the failure paths below unfreeze it immediately.
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredients) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                if ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    // Unfreezes here because a cancelled update never reaches
                    // OnFormDataUpdateAfter.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Works on the form and document saved by OnFormDataUpdateBefore. If that call did not
        /// run, these members may still refer to an earlier form or be unset.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists; the empty catch ignores that so an
                // existing source is reused.
                try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); }
                catch { }

                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // This is the matching unfreeze for the freeze done in OnFormDataUpdateBefore.
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }

                // Sets "Load" to "6" whether or not the write-back above succeeded; any failure
                // here is ignored.
                try { tempForm.DataSources.UserDataSources.Item("Load").Value = "6"; }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredients) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // CanDelete alone decides whether a delete may proceed; when it refuses,
                // ErrorDescription holds the reason.
                if (tempUdo.CanDelete() == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and writes it back, so values it
        /// derives are shown for the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredients) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

				// Writing the document back can mark the form as changed; switching to OK mode
				// clears that, but a form in view mode is left alone.
				if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
					tempForm.Mode = BoFormMode.fm_OK_MODE;
			}
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_ItmIgdData reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool returnValue = businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
            return returnValue;
        }

        /// <summary>
        /// Looks the form up by FormUID before loading and resets "Load" to "0", creating the
        /// source first if it does not exist yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try { tempForm.DataSources.UserDataSources.Item("Load").Value = "0"; }
                catch { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); tempForm.DataSources.UserDataSources.Item("Load").Value = "0"; }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            // After a successful add or delete, the name and unit-of-measure fields are blanked so
            // they do not carry over to the next record.
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Any error is swallowed, including a missing ItmNme or ItmUom source, and the finally
        /// block always unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(
            PBusinessObjectInfo businessObjectInfo
        )
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                DataSource datasource = form.DataSources;
                UserDataSources userdatasources = datasource.UserDataSources;

                var itemName = userdatasources.Item("ItmNme");
                var itemUom = userdatasources.Item("ItmUom");

                itemName.ValueEx = "";
                itemUom.ValueEx = "";

                // Releases the COM wrappers for the two items and both collections; the form
                // itself is not released.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemUom);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemName);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userdatasources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(datasource);
            }
            catch { }
            finally {
                form.Freeze(false);
            }
        }
    }
}
