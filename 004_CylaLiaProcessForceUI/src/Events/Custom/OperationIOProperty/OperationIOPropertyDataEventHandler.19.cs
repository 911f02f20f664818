/*
 * Handles the data events of one form type, running add, update, delete and load through a
 * document object that the factory creates anew for each event. Each handler first copies the
 * form's values into that object, then lets it check or write back, and sets the bubble-event
 * result to let the operation go ahead or cancel it. Add and update errors go to the status bar,
 * while delete errors travel with the cancel. After a load, whether the record can be deleted
 * decides if the code box stays editable. The after-add and after-update handlers do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Common.Extensions;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.Core.Connection;
using IModeControl = CylaLia.ProcessForce.API.Core.IModeControl;
using AppLib.Controls.Extensions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The attribute's string is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                // LoadFromForm runs before the try, so an exception there is not caught by this
                // handler.
                var customizationService = UdoFactoryClass.CreateDocument("", ObjectTypes.udoOperationIOProperty) as IOperationInOutProperty;
                (customizationService as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean returned by LoadToFormBeforeAdd decides the add: false cancels
                    // it, true lets it proceed.
                    SetBubbleEvent((customizationService as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // An exception here reports to the status bar and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                var customizationService = UdoFactoryClass.CreateDocument("", ObjectTypes.udoOperationIOProperty) as IOperationInOutProperty;
                (customizationService as UIUDOBean).LoadFromForm(form);
                try
                {
                    // Same pattern as add, with LoadToFormBeforeUpdate's result deciding whether
                    // the update goes ahead.
                    SetBubbleEvent((customizationService as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    // As with add, an exception is reported and cancels the update.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
           
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                // Delete reads the application's active form, unlike the other handlers, which use
                // businessObjectInfo.CurrentForm.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty customizationService = UdoFactoryClass.CreateDocument("", ObjectTypes.udoOperationIOProperty);
                try
                {
                    // The form stays frozen while values load, and the finally unfreezes it even
                    // when loading or CanDelete throws.
                    form.Freeze(true);
                    (customizationService as UIUDOBean).LoadFromForm(form);
                    // A refusal cancels the delete and passes the object's ErrorDescription as the
                    // message.
                    if (!customizationService.CanDelete())
                        SetBubbleEvent(false, customizationService.ErrorDescription);
                }
                catch (Exception e)
                {
                    // Unlike add and update, the exception message goes with the cancel instead of
                    // the status bar.
                    SetBubbleEvent(false, e.Message);
                }
                finally { form.Freeze(false); }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;
                var customizationService = UdoFactoryClass.CreateDocument("", ObjectTypes.udoOperationIOProperty) as IOperationInOutProperty;
                (customizationService as UIUDOBean).LoadFromForm(form);
                (customizationService as UIUDOBean).LoadToForm(form);
                // In view mode the values are still loaded, but the form mode and the code box
                // editability are left as they were.
                if (form.Mode == BoFormMode.fm_VIEW_MODE)
                    return;
                // Sets the form to OK mode, so the freshly loaded values are not treated as
                // pending changes.
                form.Mode = BoFormMode.fm_OK_MODE;
                if (!customizationService.CanDelete())
                {
                    // A record that cannot be deleted keeps its operation code locked; otherwise
                    // the box is made editable again below.
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    return;
                }
                form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match, so every other form type is ignored by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
