/*
 * Handles item events for the form type named in the attribute. Both validate hooks return at
 * once, so the only working logic is the form-type check in HandleEvent and a helper that turns an
 * item's Enabled state on or off on the form.
 */
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MatrixManagement;
using CylaLia.Core.UI.MatrixManagement.Columns;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.UI.Controllers.Forms.Production;
using CylaLia.ProcessForce.UI.Controllers.Forms.Resources;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns straight away, so validation after the change adds nothing here.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Ordinal, case-sensitive comparison: only form type "-392" returns true, and every
            // other form type returns false.
            bool bubbleEvent = itemEvent.FormTypeEx.Equals("-392");

            return bubbleEvent;
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // Finds the item by UID on the form field and writes the given flag to Enabled
            // unchanged.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
