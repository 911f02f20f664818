/*
 * Handles SAP item events for forms of type "720". HandleEvent accepts only events from that form
 * type, and after such a form loads, its layout is updated from a Goods Issue XML form definition
 * through FormUpdater.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() : base()
        {

        }

        [Log(AttributeExclude = true)]
        [Trace]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }

        [Log(AttributeExclude = true)]
        [Trace]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs after load, so the form already exists when the XML definition is applied
                // to it.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
            }
            catch (Exception)
            {

                // A bare throw rethrows the original exception with its stack trace intact, so
                // failures in UpdateFormEx reach the caller.
                throw;
            }
        }

        [Log(AttributeExclude = true)]
        [Trace]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }

        [Log(AttributeExclude = true)]
        [Trace]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The == check is ordinal and case-sensitive, and a null FormTypeEx simply yields
                // false.
                return itemEvent.FormTypeEx == "720";
            }
            catch (Exception)
            {

                throw;
            }

        }
    }
}
