/*
 * Handles item events for the class marked with the "DORBEFEN_Operation" key, and offers static
 * helpers that fill name columns of the form's "PerRes" data table from its code columns,
 * resolving each code through a lookup method passed as a delegate.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Tools;

    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Reads codes from "U_PrpCode" and writes the resolved names into "PrpName", one
        /// resolution per code through GetResourcePropertyName.
        /// </summary>
        public static void FillResPropname(Form frm)
            => DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);

        public static string GetResourcePropertyName(string propertiesCode)
            => ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);

        /// <summary>
        /// Same pattern for words: "U_WordCode" is resolved into "U_WordName" through
        /// GetResourceWordName.
        /// </summary>
        public static void FillResWordName(Form frm)
            => DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);

        public static string GetResourceWordName(string wordCode) =>
            ItemUtils.Technology.GetWordName("", wordCode);
    }
}
