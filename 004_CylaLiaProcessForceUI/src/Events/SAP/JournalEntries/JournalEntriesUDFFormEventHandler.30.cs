/*
 * Applies pending choose-from-list values to a form's matrix once the next event arrives for that
 * form. Other code records the form UID, the values and the UpdateNeeded flag in shared static
 * state, and this handler consumes them.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.FormsEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.Data;
using CylaLia.Data.CompanyDescription.Tools;
using CylaLia.Data.CompanyDescription.Tools.UDF;
using CylaLia.Data.CompanyDescription.UDF;
using CylaLia.ProcessForce.SuperLogger;
using CylaLia.Core.UI.Attributes;
using NLog;
using System.Collections.Generic;
using CylaLia.Core.UI.WinForm;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Override
        public JournalEntriesUDFFormEventHandler()
        {

        }

        [LogUnexpected]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the form recorded in FormUIDToUpdate is handled, and a null recorded UID never
            // matches.
            if (FormUID.Equals(JournalEntriesUDFFormEventHandler.FormUIDToUpdate))
            {
                if (UpdateNeeded)
                {
                    // The flag and fields are reset before SetMatrixData runs, so any events
                    // raised while the matrix changes do not apply the same values again.
                    UpdateNeeded = false;
                    // The list is captured locally first because the shared field is set to null
                    // on the next lines.
                    List<ChooseFromListValue> valuesToChange = JournalEntriesUDFFormEventHandler.cfltoUpdate;
                    JournalEntriesUDFFormEventHandler.FormUIDToUpdate = "";
                    JournalEntriesUDFFormEventHandler.cfltoUpdate = null;

                    SetMatrixData(valuesToChange, FormUID);
                }
            }
        }

        /// <summary>
        /// These overrides intentionally do nothing for this form type.
        /// </summary>
        [LogUnexpected]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogUnexpected]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogUnexpected]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        [LogUnexpected]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
