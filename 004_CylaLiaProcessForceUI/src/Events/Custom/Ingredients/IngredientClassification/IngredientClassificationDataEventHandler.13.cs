/*
 * Validates Ingredient Classification forms around SAP Business One data events: before add,
 * before update and before delete it checks the form, and after load or update it writes values
 * back to the form. Each handler asks UdoFactoryClass for an IIngredientClassification object and
 * fills it from the form with LoadFromForm. When a check fails, or a step throws, the handler
 * shows a status bar error and calls SetBubbleEvent(false) to cancel the action. Update is split
 * across two calls that share tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. HandleEvent limits all of this to forms of type DORBEFEN_IgdClass.
 */
using System;

using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Freezes the form, fills a new object from it and runs the pre-add check. A false result
        /// or any exception cancels the add, and the finally block unfreezes the form on every
        /// path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;
            try
            {
                uiForm.Freeze(true);
                IIngredientClassification udo = (UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification);
                (udo as UIUDOBean).LoadFromForm(uiForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(uiForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                uiForm.Freeze(false);
            }
        }

        /// <summary>
        /// Does nothing after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one keeps the form and object in the shared
        /// fields, because OnFormDataUpdateAfter writes tempUdo back into tempForm. It looks the
        /// form up by FormUID rather than using CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Runs in three independent try blocks, so a failure in one step does not skip the next.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a one-character short-number user data source named Load. Errors from Add
                // are swallowed, so the reload below runs either way.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path, since there is no
                // finally block here.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);

                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Sets Load to 1 after the write-back. Errors are ignored, as when the source is
                // missing.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Freezes the form and fills an object from it. CanDelete decides whether the delete goes
        /// ahead; a false result or an exception cancels it, and the form is always unfrozen.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;
            try
            {
                uiForm.Freeze(true);
                IIngredientClassification udo = (UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification);
                (udo as UIUDOBean).LoadFromForm(uiForm);
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                uiForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record from the form and writes it back through LoadToForm. Errors are
        /// shown and logged but do not cancel anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form uiForm = businessObjectInfo.CurrentForm;
            try
            {
                uiForm.Freeze(true);
                IIngredientClassification udo = (UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification);
                (udo as UIUDOBean).LoadFromForm(uiForm);
                (udo as UIUDOBean).LoadToForm(uiForm);
                // The form is put in OK mode after the write-back, unless it is in view mode,
                // which is left as is.
                if (uiForm.Mode != BoFormMode.fm_VIEW_MODE)
                    uiForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                uiForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for an exact match on the same form type named in the EnableEvent
            // attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass");
        }
    }
}
