/*
 * Handles data events of the ingredient master data form. Before an add, update or delete, it
 * builds an ingredient master data document from the form's contents and asks it to check or
 * prepare the data, cancelling the operation with a status bar error when that fails. After a load
 * or update, it copies the document's data back onto the form. An update is split across two calls
 * that share the class-level tempForm and tempUdo, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same form. Each handler freezes the form while
 * it works.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // A fresh document comes from the factory on each call. If the as-cast yields
                    // null, the cast on the next line throws, and the catch below handles it.
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;

                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    // The document is filled from the form first, so LoadToFormBeforeAdd works on
                    // what the user entered. A false result means the add must not go on, and
                    // ErrorDescription carries the reason.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Setting the bubble event to false cancels the add in the client.
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception Exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Exc.Message);
                    // Any exception also cancels the add, after the message is shown and
                    // registered.
                    ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreezing in finally releases the form whichever path the add took.
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception Exception)
            {
                throw ;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception Exception)
            {
                throw ;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These go into fields rather than locals because OnFormDataUpdateAfter reuses
                    // this form and document.
                    tempForm = businessObjectInfo.CurrentForm;
                    // On success the form stays frozen here and OnFormDataUpdateAfter unfreezes
                    // it, so only the failure paths below call Freeze(false).
                    tempForm.Freeze(true);
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }
                }
                catch (System.Exception Exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message);
                    ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Sets the form's Load user data source to 4 before reloading the form.
                    // OnFormDataLoadBefore writes 0 to the same source.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch //catch if user data source not created
                {
                    // Item throws when the source does not exist yet, so it is created on first
                    // use as a short number of size 5 and then set.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }

                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // Ends the freeze begun in OnFormDataUpdateBefore.
                    tempForm.Freeze(false);
                }
                catch (System.Exception Exc)
                {
                    // The freeze is released first, then the error is shown and registered without
                    // being rethrown.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message);
                    ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                }
            }
            catch (System.Exception Exception)
            {
                throw ;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;

                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    // Only CanDelete decides whether the delete may go on; nothing is written back
                    // to the form.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception Exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Exc.Message);
                    ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;

                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    // After the document is copied back, the mode is reset to OK so the freshly
                    // loaded form does not count as changed. A form in view mode keeps that mode.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (System.Exception Exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Exc.Message);
                    ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception Exception)
            {
                throw ;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for events whose form type equals the name given in the
            // EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData");
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handler runs first, and then the Load user data source is reset to 0.
                base.OnFormDataLoadBefore(ref businessObjectInfo);

                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch //catch if user data source not created
                {
                    // Same create-on-first-use step as in OnFormDataUpdateAfter, here setting 0.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception Exception)
            {
                throw ;
            }
        }
    }
}
