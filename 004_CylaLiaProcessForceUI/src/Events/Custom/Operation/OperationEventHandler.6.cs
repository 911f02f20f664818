/*
 * Fills name columns in a form's "PerRes" data table from its code columns, passing a lookup
 * method that turns each code into a name; property codes and word codes each use their own pair
 * of methods.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public static void FillResPropname(Form frm)
        {
            // Reads codes from U_PrpCode and writes names to PrpName, with GetResourcePropertyName
            // passed as the lookup callback.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode", "PrpName", GetResourcePropertyName);
        }
        public static string GetResourcePropertyName(string propertiesCode)
        {
            // The first argument is always an empty string.
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        public static void FillResWordName(Form frm)
        {
            // Same pattern as FillResPropname, from U_WordCode into U_WordName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode", "U_WordName", GetResourceWordName);
        }
        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

    }
}
