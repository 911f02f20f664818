/*
 * Reacts to SAP Business One form data events only for the one form type that HandleEvent accepts.
 * Adding a record runs the base add handler with the form frozen. A thrown exception becomes a
 * status-bar error and cancels the add, and the form is always unfrozen afterwards. The update,
 * delete and after-add overrides only forward to the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
#pragma warning disable CS1591
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while the base handler runs, so the finally
                // block must undo it or the form stays frozen.
                form.Freeze(true);
                base.OnFormDataAddBefore(ref businessObjectInfo);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] {ex.Message});
                // Clearing the bubble flag stops SAP from completing the add after the error.
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly "DORBEFEN_PrtParams" reach the
            // overrides here; the match is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
#pragma warning restore CS1591
