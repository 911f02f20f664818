/*
 * Reacts to SAP Business One item events for form type -392. HandleEvent filters incoming events
 * down to that form type, the validate overrides pass events straight to the base handler, and a
 * helper switches whether a named item on the form accepts input.
 */
using CylaLia.Core.DB;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.Tools;
using SAPQueryEngine.Shared.DI.Model;
using SAPQueryEngine.Shared.DI.Tools;
using CylaLia.ProcessForce.ChooseFromLists;
using CylaLia.Core.DataTransfer;
using CylaLia.Core.DataTransfer.Exceptions;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Constants;
using CylaLia.ProcessForce.UI.Menu;
using SAPQueryEngine.Shared.DI.UI.Forms;
using T01020106FormData;
using CylaLia.Core.Functional.UI;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    //SAP Body 392
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Adds nothing after validation; all work stays in the base handler.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// The match is exact and case-sensitive on FormTypeEx, so a type reported as "392" without
        /// the minus sign is not handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("-392");
        }

        void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
            
        }
        /// <summary>
        /// Uses the inherited form reference, so it acts on whichever form that reference currently
        /// points to.
        /// </summary>
        void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
