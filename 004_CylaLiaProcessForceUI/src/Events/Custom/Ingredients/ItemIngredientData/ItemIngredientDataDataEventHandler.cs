/*
 * Handles data events of forms whose type is DORBEFEN_ItmIgdData, as accepted by HandleEvent.
 * Before add, update and delete it builds a new IItemIngredientData document from the form's
 * contents and lets it check the data. On failure it shows the error in the status bar and calls
 * SetBubbleEvent(false) so the operation is cancelled. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and document in members that OnFormDataUpdateAfter
 * reuses. A "Load" user data source is set to "0" before each load and to "6" after an update, and
 * after add and delete two item fields are blanked.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form, fills a new document from it and asks LoadToFormBeforeAdd to check and
        /// prepare it. A false result or any exception cancels the add with the add error message.
        /// The finally unfreezes the form on every path.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // The error is both shown to the user and registered with the shared exception
                // handler, and cancelling the event stops the failed data from being added.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add and delete, this has no finally. On success the form is left frozen, and
        /// tempForm and tempUdo are kept so OnFormDataUpdateAfter can write the document back into
        /// the form and unfreeze it. Only the failure paths unfreeze here.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigned to members rather than locals so the after-update event works on the
                // same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo for this update. It
        /// reloads the form from the stored document, unfreezes it, then sets Load to "6".
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure the Load source exists; any error from Add is ignored so the reload
                // below still runs.
                try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); } catch (Exception ex) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // A failed reload is shown and registered but not rethrown, and the form is
                    // unfrozen on this path too so it does not stay locked.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try { tempForm.DataSources.UserDataSources.Item("Load").Value = "6"; } catch (Exception ex) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete on a document built from the current form returns
        /// false or when any step throws. The form is unfrozen in finally.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the document from the form, writes it back with
        /// LoadToForm and clears certificates through the form helper. Errors are only shown and
        /// registered; the load itself is not undone.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // Sets OK mode so values written by LoadToForm do not leave the form marked as
                // changed. View mode is left alone so a read-only form stays read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Filters events to this one form type, the same string given to the EnableEvent
        /// attribute.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Resets Load to "0" before each load. Item throws when the source does not exist yet, so
        /// the catch first creates it with length 5 and then sets the value.
        /// </summary>
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                (tempForm.DataSources.UserDataSources.Item("Load") as UserDataSource).Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                (tempForm.DataSources.UserDataSources.Item("Load") as UserDataSource).Value = "0";
            }
        }

        /// <summary>
        /// Runs the base handling first, then clears the ItmNme and ItmUom user fields. User data
        /// sources are not bound to the record, so without this they would keep the values shown
        /// before the add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same order as after an add: base handling, then the two user fields are cleared.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks ItmNme and ItmUom while the form is frozen and releases the COM objects it
        /// obtained, innermost first. Any failure is swallowed so clearing never blocks the add or
        /// delete, and the finally still unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tmp1 = tempForm.DataSources;
                var tmp2 = tmp1.UserDataSources;
                var dsName = tmp2.Item("ItmNme") as UserDataSource;
                var dsUom = tmp2.Item("ItmUom") as UserDataSource;
                dsName.ValueEx = "";
                dsUom.ValueEx = "";
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dsUom);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dsName);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tmp2);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(tmp1);
            }
            catch { }
            finally
            {
                tempForm.Freeze(false);
            }
        }
    }
}
