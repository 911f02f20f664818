/*
 * Passes SAP Business One item events (got focus, lost focus, combo select, click and double
 * click) to the PrintParamsForm object stored in the Tag of the application's active form. Every
 * handler repeats the same steps: read ActiveForm.Tag, cast it, forward the event if it is
 * non-null, and swallow any exception. The FormUID argument is not read; the target form comes
 * from whichever form is active.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.SalesOrderPrintingParams;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Holds no state. Each override only forwards, so the event logic lives in PrintParamsForm.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // If the active form's Tag holds another type, the cast throws
                // InvalidCastException. The empty catch swallows it, so the event is dropped with
                // no message.
                PrintParamsForm prgForm = (PrintParamsForm)UIApplication.GetApplication().Forms.ActiveForm.Tag;
                // A null Tag casts to null without throwing, so this check covers active forms
                // that have no object attached.
                if (prgForm != null)
                {
                    prgForm.OnGotFocusAfter(itemEvent);
                }
            }
            catch
            {
                //ignore
            }
        }

        public override void OnLostFocusAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Same lookup as above. A failure here is also swallowed and the form never sees
                // the event.
                PrintParamsForm prgForm = (PrintParamsForm)UIApplication.GetApplication().Forms.ActiveForm.Tag;
                if (prgForm != null)
                {
                    prgForm.OnLostFocusAfter(itemEvent);
                }
            }
            catch
            {
                //ignore
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                PrintParamsForm prgForm = (PrintParamsForm)UIApplication.GetApplication().Forms.ActiveForm.Tag;
                if (prgForm != null)
                {
                    // The PItemEvent is passed by value here, so the form cannot replace the
                    // caller's reference through this call.
                    prgForm.OnComboSelectAfter(itemEvent);
                }
            }
            catch
            {
                //ignore
            }
        }

        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                PrintParamsForm prgForm = (PrintParamsForm)UIApplication.GetApplication().Forms.ActiveForm.Tag;
                if (prgForm != null)
                {
                    prgForm.OnClickAfter(itemEvent);
                }
            }
            catch
            {
                //ignore
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                PrintParamsForm prgForm = (PrintParamsForm)UIApplication.GetApplication().Forms.ActiveForm.Tag;
                if (prgForm != null)
                {
                    // Same lookup as above. Forms other than PrintParamsForm are left out by the
                    // cast failing.
                    prgForm.OnDoubleClickAfter(itemEvent);
                }
            }
            catch
            {
                //ignore
            }
        }
    }
}
