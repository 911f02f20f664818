/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ItmIgdData and runs item
 * ingredient data rules around add, update, delete and load. Before an add, update or delete, each
 * handler creates a new document through UdoFactoryClass, fills it from the form and runs its
 * check. A failed check or an exception shows a status-bar error and cancels the action through
 * SetBubbleEvent(false). Update is split in two: OnFormDataUpdateBefore stores the form and
 * document in tempForm and tempUdo and leaves the form frozen on success, and
 * OnFormDataUpdateAfter reuses both, so it depends on the before handler having run. After an add
 * or delete, the ItmNme and ItmUom user data sources are blanked.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UDO.Base;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Checks a new record before SAP adds it. When LoadToFormBeforeAdd returns false, the
        /// document's ErrorDescription is shown and the add is cancelled. The form stays frozen for
        /// the whole check and is unfrozen in finally, whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otDORBEFEN_ItemIngredientData) as IItemIngredientData;
                    tempUdo.LoadFromForm(tempForm);
                    if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    // An exception in the check is shown, registered and also cancels the add,
                    // just as a rejected check does.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler puts the form and document into the shared tempForm
        /// and tempUdo instead of locals, because OnFormDataUpdateAfter writes back from the same
        /// document after SAP saves. When the check passes, the form is left frozen here, and the
        /// after handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otDORBEFEN_ItemIngredientData) as IItemIngredientData;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // When the update is rejected, the form is unfrozen here, because otherwise
                    // only the after handler would release the freeze.
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Runs after the update is saved. It reuses tempUdo and tempForm from
        /// OnFormDataUpdateBefore to write the document's values back to the form, and it releases
        /// the freeze that was set there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure a Load user data source exists. Any error from Add, such as the
                // source already being present, is swallowed so that the refresh still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception) { }
            try
            {
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // The freeze is released on failure too. The error is shown and registered, but
                // nothing is cancelled here.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets Load to 6 after the refresh. A failure to set it is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Asks the document whether the loaded record may be deleted. When CanDelete returns
        /// false, its ErrorDescription is shown and the delete is cancelled. Freeze and exception
        /// handling are the same as in the add check.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otDORBEFEN_ItemIngredientData) as IItemIngredientData;
                    tempUdo.LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document reads it from the form and writes its values back,
        /// and the certificates on the form are cleared. The mode is then reset to OK so these
        /// changes made by code do not leave the form marked as modified. A form in view mode keeps
        /// view mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otDORBEFEN_ItemIngredientData) as IItemIngredientData;
                tempUdo.LoadFromForm(businessObjectInfo.CurrentForm);
                tempUdo.LoadToForm(businessObjectInfo.CurrentForm);

                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                if (businessObjectInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    businessObjectInfo.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes events only to forms whose FormTypeEx is exactly DORBEFEN_ItmIgdData, the same id
        /// named in the EnableEvent attribute. Any other form gets false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Sets the Load user data source to 0 before a record loads. When Item fails, for example
        /// because the source does not exist yet, the catch creates it as a short number of size 5
        /// and then sets it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            try
            {
                // Looks up the form by FormUID through the application instead of taking it from
                // CurrentForm.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the base add-after handling first, then blanks ItmNme and ItmUom.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataAddAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same order after a delete: base handling first, then the ItmNme and ItmUom
        /// sources are cleared.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources while the form is frozen. Every error,
        /// including a missing source, is swallowed, so this method never throws to its callers.
        /// The form is unfrozen in finally.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                DataSource ds = form.DataSources;
                UserDataSources userDataSources = ds.UserDataSources;
                UserDataSource itemName = userDataSources.Item("ItmNme");
                UserDataSource itemUoM = userDataSources.Item("ItmUom");

                itemName.ValueEx = "";
                itemUoM.ValueEx = "";

                // Releases the COM wrappers obtained here, in reverse order of acquisition, so
                // their references are not held until garbage collection. The form itself belongs
                // to businessObjectInfo and is not released.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemUoM);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemName);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ds);
            }
            catch { }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
