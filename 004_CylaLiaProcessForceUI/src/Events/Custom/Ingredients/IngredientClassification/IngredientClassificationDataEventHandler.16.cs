/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_IgdClass" by working through an
 * ingredient classification document created by UdoFactoryClass. Before an add, update or delete,
 * the handler builds a fresh document, fills it from the form and runs that document's own check.
 * If the check fails or throws, it shows a status bar error and cancels the event with
 * SetBubbleEvent(false). After a load, the form's values pass through the document and back onto
 * the form. An update spans two events: the before handler stores the form and document in the
 * tempForm and tempUdo fields, and the after handler reuses them, so the after handler depends on
 * the before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent tests.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClass")]
    internal class IngredientClassificationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while the document reads and writes its
                // fields, and the finally block unfreezes it on every path, including the early
                // returns.
                form.Freeze(true);
                IIngredientClassification ingredientClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.igdClassificationDoc) as IIngredientClassification;
                (ingredientClassification as UIUDOBean).LoadFromForm(form);

                // A false result means the document rejected the data; its ErrorDescription holds
                // the reason shown to the user, and SetBubbleEvent(false) stops the record from
                // being added.
                if (!(ingredientClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingredientClassification.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add, after it has been shown and registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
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
                // The form is looked up by its UID through the shared application connection and
                // kept in a field, so that OnFormDataUpdateAfter can write the document back to
                // this same form.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.igdClassificationDoc) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // No return is needed here because nothing follows the check.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A "Load" user data source of size 1 is added; any exception is swallowed so that
                // the write-back below still runs.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                // The form is unfrozen on the error path too, before the error is reported.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Setting "Load" to "1" sits in its own try, so a failure here cannot escape the
                // event.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientClassification ingredientClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.igdClassificationDoc) as IIngredientClassification;
                (ingredientClassification as UIUDOBean).LoadFromForm(form);

                // CanDelete decides; on false, its ErrorDescription is shown and the delete is
                // cancelled.
                if (!ingredientClassification.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingredientClassification.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The freshly loaded values are read into a new document and then written back to
                // the form through it.
                IIngredientClassification ingredientClassification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.igdClassificationDoc) as IIngredientClassification;
                (ingredientClassification as UIUDOBean).LoadFromForm(form);
                (ingredientClassification as UIUDOBean).LoadToForm(form);
                // A form that is not in view mode is put in OK mode, so the write-back does not
                // leave it showing unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IgdClass" return true; the data events of every other
            // form are not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
