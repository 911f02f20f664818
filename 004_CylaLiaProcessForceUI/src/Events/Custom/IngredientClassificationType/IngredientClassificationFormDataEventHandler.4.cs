/*
 * Handles the add, update, delete and load data events of one form type by building an ingredient
 * classification type document from the factory, filling it from the form, and letting it check
 * the data or refill the form. Each before-event handler cancels the client action with
 * SetBubbleEvent(false) when the document rejects the data or an exception is thrown, and shows
 * the error in the status bar. Update is split across two calls. The before-event stores the form
 * and the document in the tempForm and tempUdo fields, and the after-event reuses them, so it
 * depends on the before-event having run first for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    using Core.UI.Attributes;

    [LogKind(LogKind.MethodException | LogKind.MethodEntry | LogKind.MethodExit)]
    [LogMode(LogMode.StartDisabled)]
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the document reads it and checks it. A false result from
        /// LoadToFormBeforeAdd stops the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassificationType udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.tIngredientClassificationType) as IIngredientClassificationType;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawable even when the factory or load
                // calls throw.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter needs
                // the same form and the document already filled from it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.tIngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // A false result from LoadToFormBeforeUpdate cancels the update, in the same
                    // way the add path does.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Failures while adding the Load data source are ignored, so the refill below
                // still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            // Refills the form from the document kept by the before-event, and unfreezes the form
            // on both the success path and the error path.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so the error is only reported and
                // logged; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // The Load source is set to 1 only after the refill has been tried. Errors here
                // are also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Delete checks only CanDelete on a document loaded from the form. A false result cancels
        /// the delete and shows the reason.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassificationType udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.tIngredientClassificationType) as IIngredientClassificationType;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, the document reads the form and writes back to it. The mode is
        /// then set to OK unless it is view mode, so an editable form ends in OK mode after the
        /// write-back while a view-mode form keeps its mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassificationType udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.tIngredientClassificationType) as IIngredientClassificationType;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Unlike the before-events, a load error is only reported and logged, with no
                // SetBubbleEvent call.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the type string also named in the EnableEvent
            // attribute reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
