/*
 * Handles SAP Business One data events for the ingredient master data form. Before add, update and
 * delete it builds an ingredient document from the form, runs that document's check, and on
 * failure shows a status bar error and cancels the event. After load it refills the form from a
 * freshly built document. Update spans two calls: the before handler stores the form and document
 * in tempForm and tempUdo and leaves the form frozen, and the after handler reuses both to refill
 * and unfreeze it. A "Load" user data source is set to 0 before load and to 4 after update.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public IngredientMasterDataDataEventHandler()
        {
        }


        #region AddEvent

        /// <summary>
        /// Validates a new record before SAP Business One saves it; any failure or exception
        /// cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // A false result means the document rejected the form data, and its
                // ErrorDescription gives the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Clearing the bubble event stops the add, so the record is not saved.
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
                // Runs on success, rejection and exception alike, so the form is never left
                // frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion

        #region UpdateEvent
        /// <summary>
        /// There is no finally here: on success the form stays frozen and the stored form and
        /// document are handed to OnFormDataUpdateAfter, which unfreezes it. Only the rejection and
        /// exception paths unfreeze the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in shared fields because the after handler receives no reference to this
                // document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when "Load" does not exist yet; the catch then adds it as a short
                // number of size 5 and sets it, so both paths end with the value 4.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            // Refills the form from the document built before the update, then ends the freeze
            // begun in OnFormDataUpdateBefore.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        #endregion

        #region DeleteEvent
        /// <summary>
        /// Asks the document whether the record may be removed; a false result or an exception
        /// cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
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
        #endregion

        #region LoadEvent
        /// <summary>
        /// Builds a document from the loaded form and writes it back, so values the document works
        /// out are shown on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // A freshly loaded record is put in OK mode so it does not look edited, but view
                // mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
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
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type are handled by this class.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData");
        }

        /// <summary>
        /// Marks the start of a load by setting "Load" to 0, after the base handler has run.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);

            try
            {
                // Same add-on-miss pattern as in OnFormDataUpdateAfter: if the data source is
                // missing, Item throws and the catch creates it before setting the value.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }
    }
}
