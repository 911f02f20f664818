/*
 * Handles the data events of forms whose type is DORBEFEN_ItmIgdData, checking and filling an
 * IItemIngredientData document around add, update, delete and load. Each before-handler gets a new
 * document from UdoFactoryClass and reads the form into it. When a check fails or throws, it shows
 * a status-bar error and cancels the action with SetBubbleEvent(false). Update is split across two
 * calls that share the tempForm and tempUdo fields. A user data source named Load is set to 0
 * before loading and to 6 after an update, and after an add or delete the ItmNme and ItmUom
 * sources are blanked.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new record before it is saved: the document is filled from the form, and if
        /// LoadToFormBeforeAdd returns false the add is cancelled and the document's
        /// ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it,
                // and the finally block unfreezes it on every path.
                form.Freeze(true);

                IItemIngredientData udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", err.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                // Any exception also cancels the add, so the record is not saved after a check
                // that did not finish.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add and delete, the form and document go into fields because
        /// OnFormDataUpdateAfter reuses them, so this handler has to run first for that one to find
        /// them set.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On success the form stays frozen, and OnFormDataUpdateAfter unfreezes it after
                // writing the saved values back.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception err)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", err.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs after a successful update and writes tempUdo's values back into tempForm, then
        /// unfreezes the form that the before-handler left frozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An error here, such as Load already existing, is ignored so that the write-back
                // below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception err)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", err.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
            }
            try
            {
                // Load is set to 6 after the write-back attempt whether that attempt succeeded or
                // not, and any error in setting it is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Deletion is cancelled when CanDelete, called on a document filled from the form, returns
        /// false or throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IItemIngredientData udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", err.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record is loaded, the document reads the form and writes itself back, and then
        /// ItemIngredientDataFormHelper clears the certificates.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptItemIngredientData) as IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                // Switching to OK mode marks the newly loaded record as unchanged, while a form in
                // view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", err.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx equals the form type named in the EnableEvent attribute
        /// reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application connection rather than
            // taken from CurrentForm.
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Item throws when Load has not been created yet, so the catch creates it as a
                // short number of size 5 and then sets it to 0.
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
            // The base handler runs first, and then the item name and unit sources are blanked.
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks ItmNme and ItmUom; if either source is missing, the catch returns quietly and the
        /// finally block still unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;

                UserDataSource itmNme = userDataSources.Item("ItmNme");
                UserDataSource itmUom = userDataSources.Item("ItmUom");

                itmNme.ValueEx = "";
                itmUom.ValueEx = "";

                // The COM wrappers are released in the reverse of the order in which they were
                // fetched.
                Marshal.ReleaseComObject(itmUom);
                Marshal.ReleaseComObject(itmNme);
                Marshal.ReleaseComObject(userDataSources);
                Marshal.ReleaseComObject(dataSource);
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
