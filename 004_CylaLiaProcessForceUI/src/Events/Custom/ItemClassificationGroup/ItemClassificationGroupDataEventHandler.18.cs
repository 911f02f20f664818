/*
 * Handles form data events for the form type "DORBEFEN_ItemClasGrp". It checks item classification
 * group documents before add, update and delete, and refreshes the form after a load. Each handler
 * takes the active form, builds a new document through UdoFactoryClass and copies the form's
 * values into it with LoadFromForm before calling that event's check or load method. A failed
 * check or an exception cancels the event through SetBubbleEvent(false, message). The form is
 * frozen only while this work runs.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MachineType;
using CylaLia.ProcessForce.UI.SBO;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributePriority = 1)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The casts use "as", so a factory result of another type becomes null and
                // LoadFromForm throws; the catch turns that into a cancelled add.
                var iItemClassificationGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup);
                (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows the document's ErrorDescription; true
                // lets the add go on.
                if (!(iItemClassificationGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, iItemClassificationGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {

                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // checking throws.
                form.Freeze(false);
            }

        }
        [Log(AttributePriority = 1)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var iItemClassificationGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup);
                (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                // Same pattern as the add check, but through the update-specific check on the
                // loaded document.
                if (!(iItemClassificationGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, iItemClassificationGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {

                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log(AttributePriority = 1)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log(AttributePriority = 1)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so an exception from the factory here is not
            // caught or turned into a cancel.
            var iItemClassificationGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup);
            try
            {
                form.Freeze(true);
                (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only when deletion is refused, so an allowed delete
                // leaves the bubble state untouched.
                if (!iItemClassificationGroup.CanDelete())
                    SetBubbleEvent(false, iItemClassificationGroup.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log(AttributePriority = 1)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After a load, the form's values are read into the document and written back
                // through LoadToForm.
                var iItemClassificationGroup = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup);
                (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                (iItemClassificationGroup as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {

                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log(AttributePriority = 1)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is ordinal and case-sensitive, so only an exact match of the form type
            // is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
