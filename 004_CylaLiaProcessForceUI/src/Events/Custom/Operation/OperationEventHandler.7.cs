/*
 * After a resize event on a DORBEFEN_Operation form, the form is handed to the restore helper and
 * then laid out again by the resizer, unless the helper has its after-resize flag set.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        [Trace]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                    // The restore helper sees every form here, but layout is redone only while the
                    // form is visible.
                    if (form.Visible)
                    {
                        formresizer.Resize(ref form);
                    }
                }
            }
            catch (Exception)
            { throw; }
        }
    }
}
