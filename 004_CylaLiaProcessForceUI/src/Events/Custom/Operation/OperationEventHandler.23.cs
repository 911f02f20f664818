/*
 * Fills name columns in the form's "PerRes" data table from their code columns, and leaves the
 * form-close event without handling. Each fill method gives
 * DataTableDbDataSourceTools.FillDynamicValuesForDataTable the table, a code column, a name column
 * and a lookup method. Each lookup method forwards the code to ItemUtils.Technology with an empty
 * first argument.
 */
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.DocumentLibrary.Operation;
using SAPbouiCOM;
using System.Windows.Forms;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Native;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.DocumentsEvents.OperationLive;
using CylaLia.ProcessForce.Settings.Documents;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Handlers here run only for forms of the "DORBEFEN_Operation" type.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]   //TABLE TO LISTEN/HANDLE EVENTS 
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Closing a form of this type runs no code in this handler.
        /// </summary>
        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public static void FillResPropname(SAPbouiCOM.Form frm)
        {
            // The name column here is PrpName, without the U_ prefix that the word-name column
            // uses.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }

        [Log]
        public static string GetResourcePropertyName(string propertiesCode)
        {
            // The first argument is always empty, so only the code drives the lookup.
            return ItemUtils.Technology.GetResourcePropertyName(string.Empty, propertiesCode);
        }

        [Log]
        public static void FillResWordName(SAPbouiCOM.Form frm)
        {
            // Uses the same PerRes table as FillResPropname, filling a different pair of columns.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }

        [Log]
        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName(string.Empty, wordCode);
        }
    }
}
