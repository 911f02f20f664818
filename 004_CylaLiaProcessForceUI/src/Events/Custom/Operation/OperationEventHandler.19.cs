/*
 * Fills display names for operation forms and adjusts their layout on resize. Two static fill
 * routines hand the "PerRes" data table to a shared tool, with a lookup that turns a property or
 * word code into its name through the technology helpers. The resize handler passes each event to
 * the restore-adjust helper first, and re-lays out the form only while it is visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Helper.Tools.Common.Context;
using CylaLia.ProcessForce.UI.Forms;
using IC = CylaLia.ProcessForce.UI.Events.ItemCode;
using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.ProcessForce.Forms.Common;
using CylaLia.ProcessForce.Forms.ManageOperation;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.Extensions.DataForms;
using CylaLia.ProcessForce.Forms.ManageOperation.Rescheduling;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.ChooseFromLists;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_Operation"; resize events from other forms do not
    /// reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Uses GetResourcePropertyName as the lookup, with U_PrpCode as the source column and
        /// PrpName as the target.
        /// </summary>
        public static void FillResPropname(Form frm)
        {
            //S: ResPropName
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        /// <summary>
        /// Works the same way for words: U_WordCode is looked up through GetResourceWordName to
        /// fill U_WordName.
        /// </summary>
        public static void FillResWordName(Form frm)
        {
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper's flag is set, neither the helper nor the resizer runs for this
            // event.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var frm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // A hidden form still gets the helper's adjustment but is not re-laid out.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }
    }


}
