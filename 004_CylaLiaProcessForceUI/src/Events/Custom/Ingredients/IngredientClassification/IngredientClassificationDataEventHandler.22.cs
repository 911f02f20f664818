/*
 * Validates and refreshes Ingredient Classification forms around their add, update, delete and
 * load data events. Each handler builds an ingredient classification document from the factory and
 * fills it from the form. It then validates it or writes it back to the form. A failed check
 * cancels the event through SetBubbleEvent(false) and shows an error on the status bar. The update
 * handlers share the form and document through the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.Attributes.DataType;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.Core.Exceptions;
using Microsoft = PostSharp.Patterns;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    /// <summary>
    /// Registers the handler under the same form type id that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClass")]
    class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() : base() { }

        [Microsoft.Diagnostics.Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read outside the inner try, so an error getting it reaches the outer
                // catch and is rethrown rather than shown on the status bar.
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document reads from it and
                    // writes to it; the finally block unfreezes it even after an error.
                    oForm.Freeze(true);
                    var tempUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.txProcessForce_IngredientClassification) as IIngredientClassification;
                    (tempUDO as UIUDOBean).LoadFromForm(oForm);
                    // A false result from LoadToFormBeforeAdd means the data failed the document's
                    // checks, and the reason is taken from ErrorDescription.
                    if (!(tempUDO as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUDO.ErrorDescription);
                        // Cancelling the bubble stops the add, so the record is not saved.
                        this.SetBubbleEvent(false);

                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // Any exception while validating also cancels the add, so a broken check never
                    // lets a record through.
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        [Microsoft.Diagnostics.Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Microsoft.Diagnostics.Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields, not locals, because OnFormDataUpdateAfter
                // reuses both after the update is saved.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);


                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.txProcessForce_IngredientClassification) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate blocks the update in the same way the
                // add check blocks an add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }



        }
        [Microsoft.Diagnostics.Log()]



        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // This adds a "Load" user data source to the form; any exception here, such as
                    // one from a repeated add, is swallowed so the reload below still runs.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER);
                }
                catch (Exception e) { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen on both the success and error paths, since no finally
                    // block follows.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);

                }
                try
                {
                    // The value "1" is set on the "Load" source after the reload; failures are
                    // ignored like the add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception e) { }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        [Microsoft.Diagnostics.Log()]

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var tempUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.txProcessForce_IngredientClassification) as IIngredientClassification;
                    (tempUDO as UIUDOBean).LoadFromForm(oForm);

                    // CanDelete decides whether the record may be removed; on false, its
                    // ErrorDescription is shown and the delete is cancelled.
                    if (!tempUDO.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUDO.ErrorDescription);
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
                    oForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Microsoft.Diagnostics.Log()]

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var tempUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.txProcessForce_IngredientClassification) as IIngredientClassification;
                    (tempUDO as UIUDOBean).LoadFromForm(oForm);
                    (tempUDO as UIUDOBean).LoadToForm(oForm);
                    // After a record loads, the form goes to OK mode so it does not look modified,
                    // but view mode is left alone. Errors in this after-event are reported without
                    // cancelling.
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                        oForm.Mode = BoFormMode.fm_OK_MODE;


                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        [Microsoft.Diagnostics.Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_IgdClass" are handled; for example, a form whose
                // FormTypeEx is anything else returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
