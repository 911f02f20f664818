/*
 * Hides form type 65211 before it loads when the standard production setting, checked for the
 * current company user's signature, reports false; the handler accepts only events whose form type
 * is 65211.
 */
using CylaLia.Core.Events;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Mode;

using CylaLia.Core.DI.Documents;

using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Queries;

using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    namespace ProductionOrder
    {
        [EnableEvent("65211")]
        class ProductionOrderEventHanlder : ApplicationItemEvent
        {
            [LogException(LogLevel.Warning)]
            public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
            {
                if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
                {
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.VisibleEx = false;
                }
            }

            [LogException(LogLevel.Warning)]
            public override bool HandleEvent(ref PItemEvent itemEvent)
            {
                // This literal must match the EnableEvent value above, since this comparison alone
                // decides which forms the handler accepts.
                return itemEvent.FormTypeEx == "65211";


            }


        }
    }
}
