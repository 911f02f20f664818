/*
 * Runs the SAP Business One data events of the form whose type is "DORBEFEN_IgdClass", using an
 * ingredient classification document built from the form's contents. Before add, update and
 * delete, it checks that document and cancels the event with SetBubbleEvent(false) when the check
 * fails or throws. After a load or update, it writes the document back into the form. The update
 * pair must run in order: the before handler stores the form and document in the tempForm and
 * tempUdo fields, and the after handler reuses them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using SboException = CylaLia.Core.DI.SboException;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh document from the form's values and lets it validate and adjust the form
        /// before SAP saves the new record.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values are copied; the finally block unfreezes the
                // form on every path, including exceptions.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (udo as UIUDOBean).LoadFromForm(form);
                
                // A false result means validation failed, and the reason is read from the
                // document's ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Cancelling the bubble stops SAP from adding the record.
                    this.SetBubbleEvent(false);
                }

            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // On an exception the add is also cancelled, so a check that throws never lets the
                // record be saved.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is needed after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          
        }

        /// <summary>
        /// Unlike add and delete, this handler keeps the form and document in fields rather than
        /// locals, because the after-update handler needs them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // The form is fetched by its FormUID through the application connection, not taken
                // from CurrentForm.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as
                        IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result blocks the update and shows the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo as set by the preceding update-before call for the same
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
    

            {
                try
                {
                    // Any failure while adding the "Load" user data source is ignored, so a later
                    // update on the same form still goes on.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {

                }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success and the error path.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // After the document has been written back, "Load" is set to "1"; failures
                    // here are also ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Before deleting, the document read from the form decides through CanDelete whether the
        /// record may be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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

        /// <summary>
        /// Reads the loaded record into a document and writes it back, so the document can fill the
        /// form's derived values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // Setting OK mode keeps the freshly loaded form from counting as modified, but a
                // form in view mode stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                // Load errors are reported but do not cancel the event.
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Accepts only events from the form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
