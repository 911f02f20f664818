/*
 * Handles the item events selected by the EnableEvent attribute value "-392", covering data
 * update, deactivate and key-down events. Each override only passes the same arguments on to the
 * base ApplicationItemEvent method, so behaviour stays that of the base class. The PostSharp Log
 * attribute on each override adds call logging around that pass-through.
 */
using CylaLia.ProcessForce.UI.Events.SAPEvents.OnFormDataLoad;
using CylaLia.Core.UI.Controls.Forms;
using CylaLia.Core.DataTypes;
using CylaLia.ProcessForce.UI.Events.SAP.WorkOrder.DueDateFormatter;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UI.Events.SAP.CharsOfLotManagment.Table;
using CylaLia.ProcessForce.UI.Events.SAP.CharsOfLotManagement;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Language;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UDO;
using CylaLia.ProcessForce.UDO.Models;
using CylaLia.ProcessForce.Utils;
using SAPbobsCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.LoggerName;
using CylaLia.Core.UI.Attributes;
using PostSharp.Aspects;
using CylaLia.Core2.License;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The "-392" value is the only thing tying this handler to its events; changing it changes
    /// which events reach these overrides.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
       /// <summary>
       /// itemEvent is passed by ref, so any change the base method makes to it reaches the caller.
       /// </summary>
       [Log(AttributeExclude = false)]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }
         [Log(AttributeExclude = false)]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
         [Log(AttributeExclude = false)]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateAfter(FormUID, ref itemEvent);
        }
         [Log(AttributeExclude = false)]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }
         /// <summary>
         /// Only the After key-down event is overridden, so the Before key-down event keeps the
         /// inherited behaviour without this logging.
         /// </summary>
         [Log(AttributeExclude = false)]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }
    }
}
