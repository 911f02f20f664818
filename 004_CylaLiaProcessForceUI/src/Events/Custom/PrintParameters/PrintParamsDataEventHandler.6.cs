/*
 * Reacts to data events of forms whose FormTypeEx matches the check in HandleEvent; of the
 * overridden hooks, only the before-add step does work, freezing the form and then unfreezing it,
 * while the other add, update and delete hooks are left empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.CylaliaEvents;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Hands CylaliaEvents.DataEvent to the base constructor as this handler's event kind.
        /// </summary>
        public PrintParamsDataEventHandler() : base(CylaliaEvents.DataEvent) { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Freeze Form

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The exception message goes in as the only argument next to the message key, and
                // SetBubbleEvent then receives false.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs whether or not Freeze(true) threw, so this method never leaves the form
                // frozen.
                form.Freeze(false);
            }
            #endregion
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only DORBEFEN_PrtParams forms are handled; data events from every other form are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
