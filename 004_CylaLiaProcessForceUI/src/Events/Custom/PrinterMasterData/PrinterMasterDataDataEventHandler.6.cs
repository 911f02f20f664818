/*
 * Runs checks and form updates around the add, update, delete and load data events of the printer
 * master data form. Each handler gets a new printer master data UDO from the factory and fills it
 * from the form with LoadFromForm. It then either checks the UDO or writes its values back to the
 * form. A failed check shows a status bar error and calls SetBubbleEvent(false). The update pair
 * shares state: the before handler stores the form and UDO in tempForm and tempUdo, and the after
 * handler writes that same UDO back, so it relies on the before handler having run first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    /// <summary>
    /// Reacts to data events of the printer master data form only; HandleEvent limits it to form
    /// type DORBEFEN_PrintMstData.
    /// </summary>
    internal class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing keeps the form from repainting while the UDO reads and writes it,
                    // and the finally block unfreezes it even when loading or checking throws.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PRINTERMASTERDATA) as IPrinterMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd signals failure by returning false, and
                    // udo.ErrorDescription holds the reason.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // In SAP Business One, clearing the bubble flag in a before event stops
                        // the add from going ahead.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    // Any exception while loading or checking is shown and also blocks the add,
                    // instead of being passed on.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // This rethrow only sees exceptions from outside the inner block, such as reading
                // CurrentForm or the unfreeze in its finally.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // These fields carry the form and UDO over to OnFormDataUpdateAfter, and each
                // update overwrites them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PRINTERMASTERDATA) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Unlike the add and delete handlers, this one does not freeze the form, but an
                // exception still blocks the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If tempUdo is still null, the cast gives null and the call throws a
            // NullReferenceException, which is caught below and shown as an update error.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                // Errors here are only shown, and the bubble flag is left unchanged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PRINTERMASTERDATA) as IPrinterMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // The delete decision rests on CanDelete alone, and nothing is written back to
                    // the form.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PRINTERMASTERDATA) as IPrinterMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Mode is set after LoadToForm so the form ends in OK mode once the UDO has
                    // written its values into it.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are only reported, and no SetBubbleEvent call is made.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }


        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The string comparison is ordinal and case sensitive, and a null FormTypeEx gives
                // false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
