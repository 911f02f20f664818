/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_IgdMasterData". Before an add,
 * update or delete, it builds an ingredient master data object from the form contents and lets
 * that object check them. If the check fails or throws, it shows a status bar error and calls
 * SetBubbleEvent(false) to cancel the event. The add, delete and load handlers use local
 * variables, while the update pair shares the class-level tempForm and tempUdo, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first. A "Load" user data
 * source is set to "0" before a load and "4" after an update, and is created if missing.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public IngredientMasterDataDataEventHandler()
        {
        }
        /// <summary>
        /// Runs before a record is added. A failed check or an exception cancels the add, and
        /// exceptions are also registered with ExceptionHandler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while values are read and written back; the
                // finally block unfreezes it on every path, including cancellation.
                tempForm.Freeze(true);
                IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EnumIngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // LoadToFormBeforeAdd returns false when the object rejects the data; its
                // ErrorDescription then goes to the status bar and bubbling is turned off so the
                // add does not go ahead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// There is no finally block, so on success the form stays frozen until
        /// OnFormDataUpdateAfter unfreezes it; only the failure paths unfreeze here. tempForm and
        /// tempUdo are stored in fields for that later handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);


                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EnumIngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Reads tempForm and tempUdo as left by OnFormDataUpdateBefore instead of
        /// businessObjectInfo, so the before handler must have run for this same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when no "Load" source exists; the catch adds it as a short number of
                // size 5 and then sets it, so the flag ends at "4" either way.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Ends the freeze that OnFormDataUpdateBefore started, after the object has
                // written its data back to the form.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EnumIngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // CanDelete decides whether the record may be removed; false cancels the delete
                // and shows the object's ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// After a load, the form contents are read into a new object and written back through it,
        /// all while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try{
                tempForm.Freeze(true);
                IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EnumIngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unless the form is in view mode, it is set to OK mode so the values just written
                // back count as unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch(Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally{
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Only events from this form type are handled; any other FormTypeEx returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData");
        }

        /// <summary>
        /// Calls the base handler first, then resets the "Load" flag to "0" before data loads,
        /// adding the source if the lookup throws.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);

            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
    }
}
