/*
 * Handles item events for the form type named in the attribute, applying a pending matrix update
 * once on that form. The OnEveryEvent handler checks stored state (FormUIDToUpdate, UpdateNeeded,
 * cfltoUpdate) and calls SetMatrixData when it matches; the other overrides take no action.
 */
using CylaLia.ProcessForce.UI.Events.Inventory;
using CylaLia.ProcessForce.UI.Events.Production;
using CylaLia.ProcessForce.UI.Events.Production.ReceiptFromProduction;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core17.Data;
using CylaLia.ProcessForce.DataAccessLayer.SAP;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Configurations;
using CylaLia.ProcessForce.Forms.SAP;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using System;
using PostSharp;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.SAP;
using CylaLia.Core.Events.Events.FormEvents.UDForm;
using CylaLia.Core.Events.Events.FormEvents;
using CylaLia.ProcessForce.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() : base()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The update runs only for the form whose UID equals FormUIDToUpdate while
                // UpdateNeeded is true; events on other forms pass through untouched.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Pending state is cleared before SetMatrixData runs, so events raised during
                    // the update, or an exception from it, cannot trigger it a second time.
                    UpdateNeeded = false;
                    // The value is kept in a local so the field can be nulled before use.
                    var tempCFL = cfltoUpdate;
                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(tempCFL, FormUID);
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace; this catch adds nothing else.
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
