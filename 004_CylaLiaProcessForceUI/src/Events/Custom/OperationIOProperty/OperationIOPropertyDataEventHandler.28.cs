/*
 * Handles SAP Business One form data events for forms whose FormTypeEx is "DORBEFEN_OIOP_CODE",
 * creating a new operation in/out property UDO document in each handler that uses one and filling
 * it from the form. Before add and update, the boolean that the document returns decides whether
 * the action goes ahead. Before delete, CanDelete decides. After a load, the document is written
 * back to the form, and the operation code field is made editable or read-only according to
 * CanDelete. The add-after and update-after handlers do nothing.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// Keep this value in step with the FormTypeEx string checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationIOPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // LoadFromForm on the next line fills this document from the form's current values
                // before any check runs.
                var operationInOutProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIOOperationInOutProperty) as CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
                (operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                try
                {
                    // The boolean returned by LoadToFormBeforeAdd becomes the bubble-event flag:
                    // false stops the add and true lets it go ahead.
                    SetBubbleEvent((operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm));
                }
                catch (Exception ex)
                {
                    // An exception here is shown on the status bar and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                var operationInOutProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIOOperationInOutProperty) as CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
                (operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                try
                {
                    // As with add, the result of LoadToFormBeforeUpdate alone decides whether the
                    // update proceeds.
                    SetBubbleEvent((operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm));
                }
                catch (Exception ex)
                {
                    // As with add, an exception is reported here and cancels the update.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This takes the application's active form, whereas the other handlers use
                // businessObjectInfo.CurrentForm.
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
                CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty operationInOutProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIOOperationInOutProperty);

                try
                {
                    // Freezing holds off repainting while the form is read, and the finally block
                    // unfreezes it even when loading or CanDelete throws.
                    oForm.Freeze(true);
                    (operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    // When deletion is refused, the document's ErrorDescription goes with the
                    // cancelled event as its message.
                    if (!operationInOutProperty.CanDelete())
                        SetBubbleEvent(false, operationInOutProperty.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception cancels the delete and passes along its message, instead of
                    // writing to the status bar as add and update do.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // The document is loaded from the form and then written back with LoadToForm, so
                // the form shows values as the document sets them right after a record loads.
                var operationInOutProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.uoIOOperationInOutProperty) as CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
                (operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                (operationInOutProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                // A form in view mode keeps its mode and its field settings unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // Setting OK mode marks the newly loaded record as having no pending edits.
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                    // The operation code box can be edited only while CanDelete allows the record
                    // to be deleted.
                    if (!operationInOutProperty.CanDelete())
                        oForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        oForm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                        
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx matches exactly, since C# string equality is ordinal
        /// and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
    }
}
