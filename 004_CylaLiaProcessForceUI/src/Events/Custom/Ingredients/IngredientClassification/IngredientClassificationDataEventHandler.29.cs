/*
 * Checks and reloads ingredient classification records on their form when they are added, updated,
 * deleted or loaded. Each handler builds a fresh document through UdoFactoryClass. The form
 * methods are called through a UIUDOBean cast and CanDelete through an IUDOBean cast. A failed
 * check or exception shows a status bar error and calls SetBubbleEvent(false) to cancel the
 * action. OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo for
 * OnFormDataUpdateAfter, so the two must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Exceptions;
using SAP = SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    /// <summary>
    /// Handles form data events (add, update, delete, load) only for forms whose FormTypeEx is
    /// DORBEFEN_IgdClass, as HandleEvent filters.
    /// </summary>
    [EnableEvent(ObjectType)]
    internal class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Used by both the EnableEvent attribute and HandleEvent.
        /// </summary>
        private const string ObjectType = "DORBEFEN_IgdClass";

        /// <summary>
        /// The form is frozen while the record is rebuilt and checked. The finally block unfreezes
        /// it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ObjectTypes objectCode = ObjectTypes.IngredientClassification;
                IIngredientClassification udo  = UdoFactoryClass.CreateDocument(string.Empty, objectCode) as IIngredientClassification;
                (udo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                // A false result cancels the add and shows the document's ErrorDescription.
                if (!(udo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))

                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, after it is shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Carries state from the update before-event to the after-event. Each before-event
        /// overwrites it, so only the latest update is kept.
        /// </summary>
        SAP.Form tempForm;
        IIngredientClassification tempUdo;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form is looked up by its UID through the shared application connection
                // rather than taken from CurrentForm.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (tempUdo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update and shows the document's ErrorDescription.
                if (!(tempUdo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))

                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }

            catch (System.Exception ex)
            {
                // An exception also cancels the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
                SetBubbleEvent(false);
            }

        }

        /// <summary>
        /// Reuses tempForm and tempUdo from OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds the "Load" user data source to CurrentForm. If it already exists, the add
                // throws, and the empty catch ignores that so the reload still runs.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAP.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            try
            {
                (tempUdo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the failure path of the reload.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex: ex);
            }
            try
            {
                // Sets "Load" to "1" on tempForm after the reload. Any failure is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is frozen for the deletion check and unfrozen in finally on every path.
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ObjectTypes objectCode = ObjectTypes.IngredientClassification;
                IIngredientClassification udo = UdoFactoryClass.CreateDocument(string.Empty, objectCode) as IIngredientClassification;
                (udo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                // CanDelete is reached through IUDOBean. A false result cancels the delete with
                // the document's ErrorDescription.
                if (!(udo as global::CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())

                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }

            catch (System.Exception ex)
            {
                // An exception also cancels the delete.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, it is read from the form and written back through LoadToForm. View
        /// mode is kept; any other mode becomes OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ObjectTypes objectCode = ObjectTypes.IngredientClassification;
                IIngredientClassification udo = UdoFactoryClass.CreateDocument(string.Empty, objectCode) as IIngredientClassification;

                (udo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                (udo as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                if (oForm.Mode != SAP.BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = SAP.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered but do not cancel the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, showMessage: true, ex: ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles only events from forms whose FormTypeEx equals ObjectType.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == ObjectType;
        }

    }
}
