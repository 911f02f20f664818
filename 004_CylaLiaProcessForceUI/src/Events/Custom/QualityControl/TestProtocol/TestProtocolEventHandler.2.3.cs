/*
 * After a form resize, this handler lets the restore helper process the event, re-lays out a
 * visible form, then moves the items "1" and "2" to a shared row just below "tprRct".
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]

    partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the helper sets this flag, the whole handler is skipped, including
            // repositioning.
            if (formRestoreAdjHelper.DisableEventAfterResize == true)
            {
                return;
            }
            var form = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            };

            var items = form.Items;
            var iResultValue = items.Item("tprRct");
            var iOk = items.Item("1");
            var icancle = items.Item("2");
            try
            {
                // For example, Top 100 and Height 50 put both items at Top 170.
                int newTop = iResultValue.Top + iResultValue.Height + 20;
                iOk.Top = newTop;
                icancle.Top = newTop;
            }
            catch (Exception)
            {

            }
            finally
            {

                // Released in finally so the wrappers are freed even if repositioning throws.
                Memory.ReleaseComObject(icancle);
                Memory.ReleaseComObject(iOk);
                Memory.ReleaseComObject(iResultValue);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
