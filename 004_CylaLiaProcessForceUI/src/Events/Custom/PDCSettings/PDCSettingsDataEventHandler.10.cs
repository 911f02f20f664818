/*
 * Handles data events for the PDC settings form by building a PDC settings document, filling it
 * from the form's current values and letting it write back to the form. This happens once after a
 * record loads and once before a record is added. Before an add, the document's answer decides
 * whether the add may continue. HandleEvent limits this handling to forms whose type matches the
 * key in the EnableEvent attribute.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using System.Windows.Forms;
using SAPbobsCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Models;
using CylaLia.ProcessForce.API.Documents.ExpensesPool;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.ObjectProcesses;
using CylaLia.Core.UI.DataUtilities;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PDCSettingsDataEventHandler() : base()
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var start = DateTime.Now;
            var form = businessObjectInfo.CurrentForm;
            // Each event builds a new document from the form, so nothing is kept between events.
            var pdcSettings = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
            ((UIUDOBean)pdcSettings).LoadFromForm(form, true);

            ((UIUDOBean)pdcSettings).LoadToFormAfterLoad(form);
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var pdcSettings = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;

            ((UIUDOBean)pdcSettings).LoadFromForm(form, true);
            try
            {
                // The boolean from LoadToFormBeforeAdd is passed as the bubble flag. If it throws,
                // false is reported with the exception's message instead of letting the exception
                // escape.
                base.SetBubbleEvent(((UIUDOBean)pdcSettings).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); }
            return;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match. It must stay equal to the EnableEvent key
            // above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings";
        }
    }
}
