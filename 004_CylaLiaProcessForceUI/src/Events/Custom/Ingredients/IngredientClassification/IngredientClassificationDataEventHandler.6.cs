/*
 * Handles data events of the ingredient classification form. Before an add, update or delete it
 * builds an ingredient classification document from the form's contents and checks it, cancelling
 * the event and showing a status bar message when a check fails or throws. Update is split across
 * two events that share the tempForm and tempUdo fields: OnFormDataUpdateBefore fills them and
 * OnFormDataUpdateAfter writes the same document back to the form, so the after handler relies on
 * the before handler having run first. After a load, the document is rebuilt from the form and
 * written back. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.DataBinding;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DB;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.SingleLevelRouting.BOMTrees;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        #region OnFormDataAddBefore
        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the document reads and writes it, and the finally block
                // always thaws it, even when the factory or a check throws.
                form.Freeze(true);
                // A new document is created for each event and filled from the form's current
                // contents.
                var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd means the document refused the add. Its
                // ErrorDescription carries the reason into the status bar message, and the bubble
                // flag is set to false so the add does not go on.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription});
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and it is both shown to the user and
                // registered with the exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region OnFormDataAddAfter
        /// <summary>
        /// No work is done after an add, and the add handler keeps no state for a later step.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion

        #region OnFormDataUpdateBefore
        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks the form up by UID and keeps both the
                // form and the document in fields so OnFormDataUpdateAfter can reuse them once the
                // update is done.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update and shows the document's ErrorDescription.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription});
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }
        #endregion

        #region OnFormDataUpdateAfter
        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A "Load" user data source is added to the form, and any exception from the add
                // is swallowed so the reload below still runs.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and the failure path, since this
                // method has no finally block.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            // After the reload the "Load" source is set to "1". Failures here are ignored.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; } catch { }
        }
        #endregion

        #region OnFormDataDeleteBefore
        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Whether the delete may go on is decided by CanDelete alone, and nothing is
                // written back to the form here.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region OnFormDataLoadAfter
        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassification) as IIngredientClassification;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // After the document is written back, a form in view mode stays in view mode and
                // any other mode is set to OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are reported and registered, but nothing cancels the event here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region HandleEvent
        /// <summary>
        /// The match on FormTypeEx is exact and case-sensitive, and it uses the same form type
        /// named in the EnableEvent attribute.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IgdClass" are handled; data events from other forms are
            // passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
        #endregion
    }
}
