/*
 * Handles events for DORBEFEN_Operation forms: static helpers pass lookup delegates that map codes
 * in the form's "PerRes" data table to names, and a resize override relayouts the form.
 */
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Authorizations;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Only forms of type DORBEFEN_Operation are routed to this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public static void FillResPropname(Form frm)
        {            
            try
            {
                // Passes the "PerRes" table, the U_PrpCode source column, the PrpName target
                // column and GetResourcePropertyName as the per-code lookup.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
            }
            catch (Exception ex)
            {
            };
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(Form frm)
        {
            try
            {
                // Same pattern as FillResPropname, but reads U_WordCode and writes U_WordName
                // through GetResourceWordName.
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
            }
            catch (Exception ex)
            {
            };
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            // When the helper's flag is set, the whole resize step is skipped, including control
            // resizing.
            if (!formRestoreAdjHelper.DisableEventAfterResize)
            {
                Form frm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
                // Control layout runs only for visible forms, after the restore helper has handled
                // the event.
                if (frm.Visible == true)
                    formresizer.Resize(ref frm);
            }
        }
    }
}
