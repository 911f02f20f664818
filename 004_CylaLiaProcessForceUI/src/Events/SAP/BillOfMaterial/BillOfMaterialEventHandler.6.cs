/*
 * Hides form type "672" before it loads when a standard-production setting is off, and limits
 * handling to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.BillOfMaterial
{
    [EnableEvent("672")]
    [Log]
    internal class BillOfMaterialEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The setting is checked with an empty string and the current company's user
            // signature.
            if (!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
            {
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.VisibleEx = false;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the EnableEvent attribute's form type.
            return itemEvent.FormTypeEx == "672";
        }
    }
}
