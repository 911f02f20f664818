/*
 * Handles data events for the form type DORBEFEN_ItmIgdData. Before an add, update or delete, it
 * builds an item ingredient document from the form's values and cancels the action if that
 * document rejects it. After a load or update, it writes the document back into the form. The
 * update path spans two calls that share the tempForm and tempUdo fields: the before handler fills
 * them and leaves the form frozen, and the after handler reloads the form and unfreezes it. After
 * an add or delete, the item name and unit fields are blanked.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using System;
using System.Runtime.InteropServices;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        /// <summary>
        /// Validates the form's contents through a freshly created document before the add is
        /// committed. A false result from LoadToFormBeforeAdd, or any exception, shows the
        /// document's or exception's message and sets the bubble flag to false so the add does not
        /// proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen in every outcome here, unlike the update path.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// On success the form is deliberately left frozen and tempForm/tempUdo keep the document,
        /// because OnFormDataUpdateAfter reloads the form from tempUdo and only then unfreezes. On
        /// either failure path the freeze is undone here, since no after event will follow a
        /// cancelled update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
        }


        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for the same update.
        /// Without that call, these fields are unset or still point to the previous form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding fails if Load already exists, which is why the exception is swallowed;
                // either way the data source exists for the write at the end.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Releases the freeze left in place by OnFormDataUpdateBefore.
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }

            try
            {
                // Marks the update as finished by writing 6, where OnFormDataLoadBefore writes 0.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Asks the document built from the form whether deletion is allowed; a false result or an
        /// exception cancels the delete with an error message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the form from its own loaded values through the document, then clears the
        /// certificate data. Exceptions are reported but, being an after event, cancel nothing.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (udo as UIUDOBean).LoadFromForm(form);

                (udo as UIUDOBean).LoadToForm(form);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                // Loading through the document changes form fields, so the mode is reset to OK to
                // mark the form as unchanged, while a form shown read-only stays in view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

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
        /// Restricts this handler to forms of type DORBEFEN_ItmIgdData; events from other forms are
        /// left alone.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";

            return result;
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The form is looked up by its UID through the application connection rather than
            // taken from CurrentForm.
            var form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Setting the value throws if Load does not exist yet, so the catch creates it as
                // a short number of size 5 and sets it to 0.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources after an add or delete. Each COM wrapper
        /// obtained is released in reverse order of acquisition. Any failure, such as a missing
        /// data source, is ignored, and the form is always unfrozen.
        /// </summary>
        static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var udsItemNme = userDataSources.Item("ItmNme");
                var udsItemUom = userDataSources.Item("ItmUom");

                udsItemNme.ValueEx = "";
                udsItemUom.ValueEx = "";

                Marshal.ReleaseComObject(udsItemUom);
                Marshal.ReleaseComObject(udsItemNme);
                Marshal.ReleaseComObject(userDataSources);
                Marshal.ReleaseComObject(dataSources);
            }
            catch
            {
                //ignore any exceptions at this point
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
