/*
 * Checks and reloads inventory register documents as the user adds, updates, deletes or opens them
 * on forms whose type passes HandleEvent. Each handler builds a fresh document through
 * UdoFactoryClass, fills it from the form with LoadFromForm, then runs a check or writes the
 * document back into the form. A failed check or exception shows a status bar error, and in the
 * before handlers also vetoes the action through SetBubbleEvent(false). The update handlers share
 * tempForm and tempUdo: OnFormDataUpdateBefore stores them and OnFormDataUpdateAfter reuses them,
 * so the after handler relies on the before handler having run for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    [ExtreemeLogger]
    internal partial class InventoryRegisterDataEventHandler : ApplicationDataEvent
    {
        public InventoryRegisterDataEventHandler()
        {
        }

        /// <summary>
        /// Vets a new document before it is saved: the document is read from the form, and if
        /// LoadToFormBeforeAdd returns false, its ErrorDescription is shown and the add is vetoed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while it is read and written; the finally
                // block unfreezes it on every path, including errors.
                oForm.Freeze(true);

                // If the factory returns null or the cast fails, the next line throws, and the
                // catch turns that into a vetoed add.
                var oUDO = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister)) as IInventoryRegister;

                ((oUDO as UIUDOBean)).LoadFromForm(oForm);
                if (!((oUDO as UIUDOBean)).LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((oUDO as IUDOBean)).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and document go into fields rather than locals so that OnFormDataUpdateAfter
        /// can write this same document back after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister)) as IInventoryRegister;

                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm);
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((tempUdo as IUDOBean)).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds the "Load" user data source; any exception here, as on a second update of
                // the same form, is swallowed so that the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            // Writes the stored document back into the form; the form is unfrozen on both the
            // success and the error path.
            try
            {
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets "Load" to "1" once the reload has been tried; a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads the document from the form and asks CanDelete; a false answer shows the document's
        /// ErrorDescription and vetoes the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;

            try
            {
                oForm.Freeze(true);

                var oUDO = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister)) as IInventoryRegister;

                ((oUDO as UIUDOBean)).LoadFromForm(oForm);
                if (!((oUDO as IUDOBean)).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((oUDO as IUDOBean)).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a document is loaded, it is read from the form and written back through
        /// LoadToForm, and the form mode is then chosen from its status.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            oForm = businessObjectInfo.CurrentForm;

            try
            {
                oForm.Freeze(true);

                var oUDO = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister)) as IInventoryRegister;

                ((oUDO as UIUDOBean)).LoadFromForm(oForm);
                ((oUDO as UIUDOBean)).LoadToForm(oForm);

                // A Complete register is shown in view mode, and any other status in OK mode.
                // Errors in this handler show a message but do not call SetBubbleEvent, since the
                // load has already happened.
                if (oUDO.U_Status == InventoryRegisterStatus.Complete)
                    oForm.Mode = BoFormMode.fm_VIEW_MODE;
                else
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// The == test is an exact, case-sensitive ordinal match, so any other form type, or a null
        /// FormTypeEx, gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the form type "DORBEFEN_InvReg" reach the handlers above.
            var ret = businessObjectInfo.FormTypeEx == "DORBEFEN_InvReg";
            return ret;
        }
    }
}
