/*
 * Reacts to item events on forms whose extended type is "-392", and can switch a named item on
 * that form between editable and locked. The registration attribute and the HandleEvent filter
 * both use the same type string, so changing one without the other stops events from being
 * handled.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UserDefindedFields;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.JournalEntries;
using CylaLia.ProcessForce.UI.Matrix.JournalEntry;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Items.Transactions.JournalEntries.LaborForceJournalEntry;
using SapBusinessObjects = SAPbobsCOM;
using CylaLia.ProcessForce.API.Extensions.Matrix;
using CylaLia.Core6.UI.Attributes;
using CylaLia.ProcessForce.API.Items.Transactions.JournalEntries.LaborForceJournalEntry.Components;
using CylaLia.ProcessForce.API.Items.Transactions.JournalEntries.LaborForceJournalEntry.Costing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core6.DataAccess.Database.QueryModels;
using CylaLia.Core6.DI;
using CylaLia.Core6;
using CylaLia.ProcessForce.Database.DataAccess.Transactions.LaborForceJournalEntry.UpsertModels;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Subscribes this handler to events for form type "-392"; HandleEvent below checks the same
    /// value.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Ordinal string comparison, so an event whose FormTypeEx is "-392" returns true,
            // while any other value, such as "392", returns false.
            return itemEvent.FormTypeEx.Equals("-392");
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {

        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // Changes the named item on the form held by the base class: false locks it against
            // user input, and true unlocks it.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
