/*
 * Handles the add, update, delete and load data events of SAP Business One forms of type
 * "DORBEFEN_IdgDV". Each handler builds an ingredient daily-value document through the factory and
 * fills it from the form. Before-add and before-update let the document check and write back to
 * the form, and before-delete asks CanDelete; a false result or an exception cancels the event
 * through SetBubbleEvent(false). Update is split in two halves that share tempForm and tempUdo:
 * the before handler sets them and the after handler reuses them, so it relies on the before
 * handler having run for the same form. Errors go to the status bar and to ExceptionHandler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent()
        {}


        //<summary>   
        //Form Data Events.   
        //</summary>   
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try so the finally block can always unfreeze it, even
            // when building the document throws.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items.
                tempForm.Freeze(true);

                // The result is cast with as, so a factory object of another type gives null; the
                // next call then throws, and the catch turns that into a cancelled add.
                IIngredientDailyValueMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_DailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result means the document rejected the data, and ErrorDescription holds
                // its reason for the status bar.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Returning false to SAP stops the add from being carried out.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is unfrozen again once the add has finished.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are assigned to shared members, not locals, so OnFormDataUpdateAfter can
                // reach the same form and document; unlike add, the form is not frozen here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_DailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure of Add is swallowed so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so both the success path and the catch unfreeze
                // the form themselves.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {

                // The "Load" user data source is set to "1" after the reload; a failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";

            }
            catch (System.Exception)
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IIngredientDailyValueMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_DailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Delete only asks the document whether it may go; nothing is written back to the
                // form.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }

        }



        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IIngredientDailyValueMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_DailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // A freshly loaded record is put in OK mode so it shows no pending changes, while
                // a form in view mode is left read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load is an after-event, so errors are only reported and the event is not
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the enabled event type "DORBEFEN_IdgDV" are handled
            // here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }

    }
}
