/*
 * Handles SAP Business One form data events for the "DORBEFEN_IgdClTp" form by copying the form
 * into an ingredient classification type document made by the UDO factory, then letting that
 * document check or refill the form. Before add, update and delete, it loads the document from the
 * form and cancels the event with a status-bar message when the document's check fails. After a
 * load, it writes the document back to the form. Update is split across two calls that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having
 * run first. HandleEvent limits all of this to the matching form type.
 */
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new document, fills it from the form and calls LoadToFormBeforeAdd. A false
        /// result shows the document's ErrorDescription and cancels the add. The form stays frozen
        /// for the whole attempt and is unfrozen in finally, so it thaws even when an exception is
        /// caught.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A fresh document is created for each event and is held only in this local.
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is shown, registered and also cancels the add, just as a
                    // failed check does.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
                // the same form and document to write data back after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate cancels the update with the
                // document's error. Unlike add and delete, this path does not freeze the form, and
                // exceptions go to the outer catch, which also cancels.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e) { StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message); ExceptionHandler.RegisterError(e.Message, true, e); this.SetBubbleEvent(false); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a "Load" user data source of short-number type with size 1. A failure here
                // is swallowed so that the write-back below still runs.
                try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); }
                catch (Exception e) { }

                // Writes the document kept from OnFormDataUpdateBefore back to the form. The form
                // is unfrozen on both success and failure, and errors are shown and registered,
                // but nothing cancels the event here.
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e) { tempForm.Freeze(false); StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message); ExceptionHandler.RegisterError(e.Message, true, e); }
                // Sets "Load" to "1" after the write-back and ignores any failure, for example
                // when the Add above did not create the source.
                try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
                catch (Exception e) { }
            }
            catch (Exception e) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // CanDelete alone decides whether the delete goes ahead, using the values
                    // LoadFromForm copied in. A false result shows ErrorDescription and cancels
                    // the delete.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e) { throw; }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e) { throw; }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The document is read from the form and written straight back, so whatever
                    // LoadToForm derives from the document is applied to the record that was just
                    // loaded.
                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // After the write-back the form is put into OK mode, unless it is in view
                    // mode, which is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered, but the event is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx. Any other value,
        /// including null, gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_IgdClTp" are handled by this class, matching the
                // EnableEvent attribute.
                var result = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
                return result;
            }
            catch (Exception e) { throw; }
        }
    }
}
