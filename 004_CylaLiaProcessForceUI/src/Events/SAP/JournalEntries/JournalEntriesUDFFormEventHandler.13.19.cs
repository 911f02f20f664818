/*
 * Reacts to SAP Business One item events only for forms whose type string is "-392". HandleEvent
 * does that filtering, the validate hooks do nothing, and a helper switches whether an item on the
 * current form can be edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core;
using CylaLia.Core.Application;
using CylaLia.Core.DataBinding;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler: ApplicationItemEvent
    {
        #region Event
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive match against the form type named in the class attribute, so
            // "-392" gives true and "392" gives false.
            return itemEvent.FormTypeEx.Equals("-392");
        }
        #endregion

        #region Logic

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(String itemUID, bool enable)
        {
            // Looks the item up by its UID on the form member and sets its Enabled flag directly;
            // this method does not check whether the UID exists on that form.
            form.Items.Item(itemUID).Enabled = enable;
        }
        #endregion
    }
}
