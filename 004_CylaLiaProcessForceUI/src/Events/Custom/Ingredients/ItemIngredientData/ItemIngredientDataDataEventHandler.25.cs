/*
 * Handles SAP Business One form data events for the form type checked in HandleEvent, backed by
 * the ingredient-data UDO document. Before add, update and delete, a new document is filled from
 * the form and asked to validate; a rejection or exception shows a status-bar error and cancels
 * the action through SetBubbleEvent(false). Update is split across two events that share the
 * tempForm and tempUdo fields. OnFormDataUpdateBefore fills them and leaves the form frozen, and
 * OnFormDataUpdateAfter reuses them and unfreezes, so the after event depends on the before event
 * having run first. A "Load" user data source is set to "0" before a data load and to "6" after an
 * update, and the item name and unit sources are emptied after add and delete.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using System.Runtime.InteropServices;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [CylaLia.Core.UI.Attributes.EnableEvent(_formUID)]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Form type ID, used both by the EnableEvent attribute and by the FormTypeEx comparison in
        /// HandleEvent.
        /// </summary>
        const string _formUID = "DORBEFEN_ItmIgdData";
        /// <summary>
        /// Keys of the form's user data sources that ClearUserDataSources empties.
        /// </summary>
        const string _itmNme = "ItmNme";
        const string _itmUom = "ItmUom";
        /// <summary>
        /// Key of a short-number user data source, created on demand here when absent.
        /// </summary>
        const string _loadIn = "Load";
        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false; the finally block unfreezes the
        /// form on every path, including the cancel path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemIngredientData document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemIngredientData) as IItemIngredientData;

                ((UIUDOBean)document).LoadFromForm(form);
                if (!((UIUDOBean)document).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", document.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// There is no finally block here, so on success the form stays frozen and tempForm and
        /// tempUdo carry over to OnFormDataUpdateAfter, which unfreezes it. The failure paths
        /// unfreeze explicitly before returning.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields, not locals, so the after-update handler can write the same
                // document back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);

                    return;
                }
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
        }


        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the form, then sets the
        /// Load source to "6".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when the source already exists, and the empty catch lets that case go
                // through. The same applies to the value assignment further down.
                try { tempForm.DataSources.UserDataSources.Add(_loadIn, BoDataType.dt_SHORT_NUMBER, 5); } catch (System.Exception) { }

                // Write-back errors are reported but not rethrown, and each branch unfreezes the
                // form.
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try { tempForm.DataSources.UserDataSources.Item(_loadIn).Value = "6"; } catch (System.Exception) { }
                return;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Vetoes the delete when the document's CanDelete returns false, showing the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)document).LoadFromForm(form);
                if (!document.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", document.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, reads it into a document and writes it straight back to the form,
        /// then clears the certificates shown on the form. Errors are only reported, since nothing
        /// is left to cancel at this point.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemIngredientData udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OItemIngredientData) as IItemIngredientData;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // View mode is kept as is; any other mode becomes OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                return;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Events for any other form type return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool retFlag = businessObjectInfo.FormTypeEx == _formUID;
            return retFlag;
        }

        /// <summary>
        /// Resets the Load source to "0" before the form is filled with a record.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by FormUID through the application object instead of being
                // taken from businessObjectInfo.CurrentForm.
                SAPbouiCOM.Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // Item throws when the source does not exist yet; the catch then adds it with
                    // size 5 and sets the value.
                    oForm.DataSources.UserDataSources.Item(_loadIn).Value = "0";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add(_loadIn, BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item(_loadIn).Value = "0";
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the base handling first, then empties the item name and unit sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same sequence as after an add: base handling, then clearing the two sources.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the ItmNme and ItmUom user data sources to empty strings through ValueEx, then
        /// releases the four COM wrappers it obtained, in reverse order. Any exception, such as a
        /// missing source, is swallowed, and the finally block still unfreezes the form.
        /// </summary>
        static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                DataSource oDataSource = form.DataSources;
                UserDataSources oUserDataSources = oDataSource.UserDataSources;
                UserDataSource itmNme = oUserDataSources.Item(_itmNme);
                UserDataSource itmUom = oUserDataSources.Item(_itmUom);
                itmNme.ValueEx = "";
                itmUom.ValueEx = "";
                Marshal.ReleaseComObject(itmUom);
                Marshal.ReleaseComObject(itmNme);
                Marshal.ReleaseComObject(oUserDataSources);
                Marshal.ReleaseComObject(oDataSource);
            }
            catch
            {
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
