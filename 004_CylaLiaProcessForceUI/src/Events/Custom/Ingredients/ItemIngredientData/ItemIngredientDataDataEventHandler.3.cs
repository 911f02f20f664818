/*
 * Handles data events of the item ingredient data form. Before an add, update or delete, it builds
 * an IItemIngredientData document from the form through UdoFactoryClass and lets that document
 * validate the data. A failed check or an exception blocks the action and shows a status bar
 * error. An update spans two calls: the before handler keeps the form and document in tempForm and
 * tempUdo and leaves the form frozen on success, and the after handler writes the document back
 * and unfreezes the form. A "Load" user data source is set to "0" before each load and to "6"
 * after an update reload, and the item name and unit fields are emptied after an add or delete.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessObjectForm = businessObjectInfo.CurrentForm;

            try
            {
                // The form stays frozen while the document reads and writes it, and the finally
                // block unfreezes it even when the add is blocked.
                businessObjectForm.Freeze(true);
                // A new document is filled from the form's current values. LoadToFormBeforeAdd
                // returns false when it rejects them, and the error message then comes from the
                // document's ErrorDescription.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(businessObjectForm);
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(businessObjectForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Setting the bubble flag to false in a before event cancels the add.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is shown, logged through ExceptionHandler and also cancels the
                // add, so a throwing validation never lets the record through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                businessObjectForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {            
            try
            {
                // The form and document are kept for OnFormDataUpdateAfter, which has no other
                // reference to them. On success the form is left frozen here and is only unfrozen
                // by the after handler.
                tempForm = businessObjectInfo.CurrentForm;                
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // On a rejected update nothing will unfreeze the form later, so it is unfrozen
                    // here.
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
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
                // This creates "Load" when it is missing. Any exception from Add, such as the
                // source already existing, is ignored so the reload still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception) { }
            // The document built in OnFormDataUpdateBefore is reused, so that handler must have
            // run first for this form.
            var udo = tempUdo; 

            try
            {
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
               
                // This ends the freeze started in OnFormDataUpdateBefore. The catch below does the
                // same when the write-back throws.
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
                // "Load" is set to "6" once the reload has been attempted, and any failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (System.Exception) { }
           
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessObjectForm = businessObjectInfo.CurrentForm;

            try
            {
                businessObjectForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(businessObjectForm);
                // CanDelete decides whether the record may go. A false result cancels the delete
                // and shows the document's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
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
                businessObjectForm.Freeze(false);
            }            
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessObjectForm = businessObjectInfo.CurrentForm;
            
            try
            {
                businessObjectForm.Freeze(true);

                // A round trip from the form into the document and back lets the document rewrite
                // the form's fields for the loaded record.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(businessObjectForm);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(businessObjectForm);

                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // After these writes the mode is set to OK. View mode is left as it is.
                if (businessObjectForm.Mode != BoFormMode.fm_VIEW_MODE)
                    businessObjectForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessObjectForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact match on the form type string returns true.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by its UID through the application. If reading "Load" fails,
            // the catch creates it as a short number of size 5 and then sets it to "0".
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs first, then the item name and unit fields are emptied.
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);

            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// The form is frozen while two user data sources are blanked. Any exception, including one
        /// from a missing "ItmNme" or "ItmUom", is swallowed, and the form is always unfrozen.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form businessObjectForm = businessObjectInfo.CurrentForm;

            try
            {
                businessObjectForm.Freeze(true);

                var dataSources = businessObjectForm.DataSources;
                var userDataSources = dataSources.UserDataSources;

                var itemNameDataSource = userDataSources.Item("ItmNme");
                var uomDataSource = userDataSources.Item("ItmUom");

                // clear
                itemNameDataSource.ValueEx = "";
                uomDataSource.ValueEx = "";

                // The COM wrappers are released in the reverse order of how they were obtained:
                // the two sources, then the collection, then DataSources.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uomDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemNameDataSource);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources);
            }
            catch
            {
                // ignore
            }
            finally
            {
                businessObjectForm.Freeze(false);
            }
        }
    }
}
