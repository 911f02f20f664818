/*
 * Validates ingredient daily value records on forms of type "DORBEFEN_IdgDV" as they are added,
 * updated, deleted and loaded. Each handler gets a document from UdoFactoryClass and reads the
 * current form into it. The before-handlers then run the document's check. If the check fails,
 * they show a status bar message and clear the bubble event, so the data operation does not go
 * ahead. Update is split across two calls that share the tempForm and tempUdo fields, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run for the same form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent() : base()
        {
        }

        /// <summary>
        /// Freezes the form while the document reads it and writes it back before the add. The
        /// finally block unfreezes the form whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Documents.Ingredients.IDV.ObjectTypes.IngredientDailyValueUDO_S) as IIngredientDailyValueMasterData;

                (udo as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the add; its ErrorDescription
                // explains why.
                if (!((udo as UIUDOBean).LoadToFormBeforeAdd(form)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // Every failure is logged as well as shown, and the add is cancelled, so an
                // exception never lets the record through.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unfreezes the form once the add has finished.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Stores the form and document in fields rather than locals, because OnFormDataUpdateAfter
        /// needs the same instances to write the saved data back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Documents.Ingredients.IDV.ObjectTypes.IngredientDailyValueUDO_S)
                                         as IIngredientDailyValueMasterData;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update through SetBubbleEvent(false), with the
                // document's ErrorDescription shown to the user.
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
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
                // Adds a "Load" user data source to the form. Any exception is swallowed so the
                // reload below still runs, for example when an earlier update on this form already
                // added the source.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and the catch path, so an error
                // during LoadToForm does not leave it frozen.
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
                // Sets "Load" to "1" only after the document has been written back to the form.
                // Failures here are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Documents.Ingredients.IDV.ObjectTypes.IngredientDailyValueUDO_S) as IIngredientDailyValueMasterData;

                (udo as UIUDOBean).LoadFromForm(form);
                // Deletion is decided by the document's CanDelete check, not by a load-to-form
                // step as with add and update.
                if (!(udo.CanDelete()))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Refreshes the form from the document each time a record is loaded. Load errors are
        /// reported but not cancelled, since this runs after the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Documents.Ingredients.IDV.ObjectTypes.IngredientDailyValueUDO_S) as IIngredientDailyValueMasterData;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // Writing the document back to the form may change item values, and switching to
                // OK mode marks the form as unchanged. View mode is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the exact form type "DORBEFEN_IdgDV", so events from every
            // other form pass through this class untouched.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV");
        }
    }
}
