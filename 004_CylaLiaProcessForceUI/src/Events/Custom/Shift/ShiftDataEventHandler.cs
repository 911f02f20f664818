/*
 * Handles data events for forms of type DORBEFEN_Shift. For add, update and load, each handler
 * creates a new shift document from the factory, fills it from the current form, and then lets it
 * either approve the operation or write data back to the form. The before-add and before-update
 * handlers pass the bean's boolean result to SetBubbleEvent, so a false result or an exception
 * cancels the operation. The load handler rewrites the form and sets it back to OK mode.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;


namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against, so change both together.
    /// </summary>
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A new document is created for each event with an empty key, so its data comes only
            // from the form through LoadFromForm and nothing carries over between events.
            IShift availabilityDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            ((UIUDOBean)availabilityDocument).LoadFromForm(form);

            try
            {
                // The bean's result decides whether the add goes ahead; if this call throws, the
                // add is cancelled and the error appears in the status bar.
                SetBubbleEvent(((UIUDOBean)availabilityDocument).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Left empty, so nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift availabilityDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            ((UIUDOBean)availabilityDocument).LoadFromForm(form);

            try
            {
                // Follows the add path: a false result or an exception blocks the update.
                SetBubbleEvent(((UIUDOBean)availabilityDocument).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IShift availabilityDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
            ((UIUDOBean)availabilityDocument).LoadFromForm(form);
            ((UIUDOBean)availabilityDocument).LoadToForm(form);

            // Writing values back may make the form look edited, so resetting to OK mode keeps a
            // freshly loaded record from appearing changed.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from other form types are ignored; the comparison is exact and
            // case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }
    }
}
