/*
 * Checks and refreshes item classification group forms during SAP Business One form data events.
 * HandleEvent accepts only events whose form type matches the identifier in the EnableEvent
 * attribute. The before-add, before-update and before-delete handlers cancel the event through
 * SetBubbleEvent(false, message) when a check fails or throws. Each handler builds a new document
 * object from the factory, fills it from the active form with LoadFromForm, and then calls one
 * check or load method on it. The form is frozen while this runs and unfrozen in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works on whichever form is active when the event fires; the businessObjectInfo
            // argument is not read.
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // The "as" casts give null if the factory returns another type; the next call then
                // throws, and the catch reports this as a cancelled add with the exception
                // message.
                var iUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemClassGrp) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                (iUDOBean as UIUDOBean).LoadFromForm(frm);
                // A false result cancels the add and shows the document's ErrorDescription; a true
                // result lets the add go on.
                if (!(iUDOBean as UIUDOBean).LoadToFormBeforeAdd(frm))
                    base.SetBubbleEvent(false, iUDOBean.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // checking throws.
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                var iUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemClassGrp) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                (iUDOBean as UIUDOBean).LoadFromForm(frm);
                // Same flow as the add handler, but with the update-specific check.
                if (!(iUDOBean as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    base.SetBubbleEvent(false, iUDOBean.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }

        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            var iUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemClassGrp) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;
            try
            {
                frm.Freeze(true);

                (iUDOBean as UIUDOBean).LoadFromForm(frm);

                // Only a failed check or a caught exception cancels the delete; a passing check
                // sets no bubble value here.
                if (!iUDOBean.CanDelete())
                    base.SetBubbleEvent(false, iUDOBean.ErrorDescription);

            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);

                var iUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemClassGrp) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                (iUDOBean as UIUDOBean).LoadFromForm(frm);
                (iUDOBean as UIUDOBean).LoadToForm(frm);

            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals is ordinal and case-sensitive, so only the exact form type string is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
        }
    }
}
