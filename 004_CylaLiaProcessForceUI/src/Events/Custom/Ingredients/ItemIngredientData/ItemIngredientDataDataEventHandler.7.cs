/*
 * Checks and refreshes the item ingredient data form around form data events for add, update,
 * delete and load. Each "before" handler creates a new ingredient data document from the factory
 * and fills it from the form. It cancels the event with SetBubbleEvent(false) when the document
 * rejects the change or an exception is thrown, and shows the error on the status bar. Update is
 * split across two calls: OnFormDataUpdateBefore stores the form and document in the shared
 * tempForm and tempUdo members, and OnFormDataUpdateAfter reuses them, so it depends on the before
 * handler having run first. A "Load" user data source is reset before a load and set after an
 * update, and the item name and unit user data sources are cleared after add and delete.
 */
using System;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a new record is saved and lets the document decide whether the add goes
        /// ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing during the load and check, and the
                // finally block always unfreezes it, even on failure.
                tempForm.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData tempUdo =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the document refuses the add, and the
                // reason is read from ErrorDescription.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Returning false here stops the add from reaching the database.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
        /// Unlike the add and delete handlers, this one keeps the form and document in the shared
        /// members so that OnFormDataUpdateAfter can write the same document back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // When the check passes, the form stays frozen here and is only unfrozen in
                // OnFormDataUpdateAfter.
                tempForm.Freeze(true);
                tempUdo =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // On rejection no after-event follows to unfreeze the form, so it is unfrozen
                    // here.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure "Load" exists. When it is already on the form, Add throws, and that
                // exception is ignored on purpose.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // This closes the freeze that OnFormDataUpdateBefore opened.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Set after the document has been written back, the reverse of the "0" that
                // OnFormDataLoadBefore stores.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The document is loaded from the form only so that CanDelete can judge the current
        /// record.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData tempUdo =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the delete and shows the document's ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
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
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                CylaLia.ProcessForce.API.Documents.Ingredients.IItemIngredientData tempUdo =
                API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Runs after LoadToForm, so any certificate data that step wrote is cleared again.
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // A loaded record is shown as unchanged (OK mode), but a form opened read-only
                // stays in view mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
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
            // Only forms of the "DORBEFEN_ItmIgdData" type reach the handlers in this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            // The form is looked up by its FormUID through the application rather than through
            // CurrentForm.
            tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Item throws when "Load" does not exist yet. The catch then creates it as a short
                // number of size 5 and sets the same "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            // After a successful add or delete, the unbound name and unit fields are emptied so
            // that stale values do not stay on the form.
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks the "ItmNme" and "ItmUom" user data sources. Any failure, such as a missing
        /// source, is ignored, and the form is still unfrozen.
        /// </summary>
        static private void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                SAPbouiCOM.DataSource dataSources = tempForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                SAPbouiCOM.UserDataSource itmNameUDS = userDataSources.Item("ItmNme");
                SAPbouiCOM.UserDataSource itmUMUDS = userDataSources.Item("ItmUom");
                itmNameUDS.ValueEx = "";
                itmUMUDS.ValueEx = "";
                // The COM references are released in reverse order of how they were obtained.
                Marshal.ReleaseComObject(itmUMUDS);
                Marshal.ReleaseComObject(itmNameUDS);
                Marshal.ReleaseComObject(userDataSources);
                Marshal.ReleaseComObject(dataSources);
            }
            catch
            {
            }
            finally
            {
                tempForm.Freeze(false);
            }


        }
    }
}
