/*
 * Checks and refreshes Ingredient Classification forms around the add, update, delete and load
 * data events, each time by building an empty ingredient classification document, filling it from
 * the form and calling one of its methods. In the "before" handlers, a false result or an
 * exception shows a status-bar error, records the exception if there is one, and calls
 * SetBubbleEvent(false) to block the action. An update works in two steps: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back.
 * HandleEvent limits all of this to forms of type DORBEFEN_IgdClass.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The form is frozen while the document reads it and writes to it, and the finally block
        /// unfreezes it on every path, including errors.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // The empty key gives a new document rather than a stored one. If the factory
                // result is not an IIngredientClassification, the as cast gives null and the next
                // call throws into the catch below.
                IIngredientClassification tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(form);

                // A false result means the document rejected the add, and its ErrorDescription
                // becomes the message argument.
                if (!tempUdo.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { error.Message });
                ExceptionHandler.RegisterError(error.Message, true, error);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and document are kept in tempForm and tempUdo because OnFormDataUpdateAfter
        /// reuses them rather than building its own.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its UID through the application's Forms collection, not
                // taken from CurrentForm as the other handlers do.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { error.Message });
                ExceptionHandler.RegisterError(error.Message, true, error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having set tempForm and tempUdo for the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any error from Add is swallowed, so a "Load" source already on the form does
                    // not stop the reload below.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    // The stored document writes its data back to the form. A failure unfreezes
                    // the form and reports the error but still lets the "Load" flag be set.
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception error)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { error.Message });
                    ExceptionHandler.RegisterError(error.Message, true, error);
                }
                try
                {
                    // After the reload, the "Load" user data source is set to "1".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { error.Message });
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassification tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(form);
                // CanDelete decides whether the delete may go on, and a false result blocks it
                // with the document's ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassification tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
                tempUdo.LoadFromForm(form);
                // The document reads the loaded values and writes its own data back, which can
                // change fields on the form.
                tempUdo.LoadToForm(form);

                // View mode is left as it is. Any other mode is set to OK so that the writes just
                // made do not leave the form marked as changed.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { error.Message });
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler reacts only to forms of type DORBEFEN_IgdClass.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
