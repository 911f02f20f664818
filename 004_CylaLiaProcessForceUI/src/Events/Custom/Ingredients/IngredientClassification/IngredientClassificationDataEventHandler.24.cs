/*
 * Checks and syncs the data of the DORBEFEN_IgdClass ingredient-classification form around its
 * add, update, delete and load events. Each handler gets an ingredient-classification document
 * from UdoFactoryClass and fills it from the form. It then either asks the document to validate,
 * cancelling the event with SetBubbleEvent(false) on failure, or writes the document's values back
 * into the form. Update is split across two calls: the before-update handler stores the form and
 * document in tempForm and tempUdo, and the after-update handler reuses them, so it needs the
 * before handler to have run first. Errors are shown on the status bar and registered with the
 * exception handler.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.BaseEvets.Menu;
using CylaLia.ProcessForce.UI.Events.Utils;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads from and writes
                // to it; the finally block unfreezes it even when an exception is thrown.
                oForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientClassification) as IIngredientClassification;
                ((UIUDOBean)udo).LoadFromForm(oForm);

                // LoadToFormBeforeAdd returns false when the document rejects the data, and
                // ErrorDescription then holds the reason shown to the user.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Setting the bubble event to false cancels the add, so the rejected record is
                    // not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // An exception also cancels the add, so a failure during checking can never let
                // the record through.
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
        /// Unlike add and delete, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // pobranie obiektow
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                // The form and document go into tempForm and tempUdo rather than locals because
                // OnFormDataUpdateAfter reloads the form from this same document.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientClassification) as IIngredientClassification;

                //pobranie i zaladowanie wartosci z formatki
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // pobranie UDO, i zaladownaie wartości
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // Cancelling here stops the update, and the document's ErrorDescription tells
                    // the user why.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The "Load" user data source is added inside an empty catch, so a failure to add
                // it never stops the reload below.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }

            try
            {
                //pobranie UDO, i zaladownaie wartości
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and the error path.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // After the document has been written back, "Load" is set to "1"; any error here
                // is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientClassification) as IIngredientClassification;
                ((UIUDOBean)udo).LoadFromForm(oForm);

                // CanDelete decides whether the record may be removed; when it returns false, the
                // delete is cancelled with the document's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // The document is first read from the freshly loaded form and then written back to
                // it, so its values fill the form's fields.
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientClassification) as IIngredientClassification;
                ((UIUDOBean)udo).LoadFromForm(oForm);
                ((UIUDOBean)udo).LoadToForm(oForm);

                // Writing values into the form can mark it as changed, so it is set back to OK
                // mode to show the loaded record as unchanged; view mode is left alone so a
                // read-only form stays read-only.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }


        /*---------------------handling events-------------------------------*/
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IgdClass are handled, matching the EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass");
        }
    }
}
