/*
 * Reacts to data events only on forms whose extended type is "DORBEFEN_PrtParams", as the
 * HandleEvent check selects. Before an add, it freezes the form, reports any exception to the
 * status bar and clears the bubble-event flag. The update, delete and after-add hooks do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore( ref PBusinessObjectInfo businessObjectInfo )
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block always calls Freeze(false), so the form is unfrozen even if
                // this call throws.
                form.Freeze( true );
            }
            catch ( System.Exception ex )
            {
                StatusBarTools.DisplayErrorMessage( "DORBEFEN_ProcessForceForm_AddError", ex.Message );
                // Runs only after the error text has been shown under the form's message key.
                SetBubbleEvent( false );
            }
            finally
            {
                form.Freeze( false );
            }
        }

        public override void OnFormDataAddAfter( ref PBusinessObjectInfo businessObjectInfo )
        {
        }

        public override void OnFormDataUpdateBefore( ref PBusinessObjectInfo businessObjectInfo )
        {
        }

        public override void OnFormDataUpdateAfter( ref PBusinessObjectInfo businessObjectInfo )
        {
        }

        public override void OnFormDataDeleteBefore( ref PBusinessObjectInfo businessObjectInfo )
        {
        }

        public override bool HandleEvent( ref PBusinessObjectInfo businessObjectInfo )
        {
            // An ordinal, case-sensitive match, so any other type, including a null FormTypeEx,
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
