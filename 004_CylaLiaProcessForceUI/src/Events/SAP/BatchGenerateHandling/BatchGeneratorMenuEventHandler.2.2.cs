/*
 * Collects, from the document matrix of an open SAP Business One form, one BatchGenerateItem per
 * row whose item manage type is "B" or "S", and publishes the list through
 * OnOpenBatchSelectorData. FormInformation, keyed by the form's TypeEx, supplies the matrix item
 * id (Item2), the item code column (Item3) and the quantity column (Item4). Each kept row also
 * carries its document line number and its U_Classification, U_Revision and U_RevisionName cell
 * values.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;

[EnableEvent]
public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
{
    internal static void ObtainBatchInformations(SAPbouiCOM.Form frm)
    {
        // Forms missing from FormInformation return here without assigning
        // OnOpenBatchSelectorData, so any list from an earlier call stays in place.
        if (!BatchGeneratorContextNenuInitializer.FormInformation.ContainsKey(frm.TypeEx)) return;

        var matrix = (SAPbouiCOM.Matrix)frm.Items.Item(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item2).Specific;
        List<BatchGenerateItem> data = new List<BatchGenerateItem>();

        // Matrix rows are 1-based in the SAP UI API, hence i + 1 in every cell read.
        for (int i = 0; i < matrix.RowCount; i++)
        {
            var IsLine = matrix.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item3, i + 1);
            string Line = IsLine.Value.Trim();
            // On form type 141, a row is skipped when column "44" holds a value and column "43"
            // equals "20".
            if (frm.TypeEx == "141")
                if (!string.IsNullOrEmpty((string)matrix.GetCellSpecific("44", i + 1).Value.Trim()) && matrix.GetCellSpecific("43", i + 1).Value.Trim() == "20")
                    continue;

            // Rows with an empty item code are dropped, and so are items whose manage type is
            // neither "B" nor "S".
            if (!string.IsNullOrEmpty(Line) && CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, Line) == "B")
            {
                var o = matrix.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item4, i + 1);
                double quantity = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(o.Value.Trim());
                string RevNumber = string.Empty;
                string RevName = string.Empty;
                string classific;
                int doclin = 0;
                // Forms 1474000006 and 1474000001 read the line number from the column that
                // TableWhs maps their TypeEx to. The lookup always finds a key because TypeEx was
                // just checked against both keys.
                if (frm.TypeEx == "1474000006" || frm.TypeEx == "1474000001")
                {
                    string WhsDoc;
                    var TableWhs = new Dictionary<string, string>()
                    {
                        { "1474000006","1470000109"},
                        { "1474000001","1470000015"}
                    };
                    TableWhs.TryGetValue(frm.TypeEx, out WhsDoc);
                    // An empty or non-numeric cell makes Convert.ToInt32 throw, and here nothing
                    // catches it.
                    doclin = Convert.ToInt32(matrix.GetCellSpecific(WhsDoc, i + 1).Value.Trim());
                }
                else
                {
                    // Column "110" is tried first. If that read or conversion throws, column
                    // "310001020" is used instead, and a failure there propagates.
                    try
                    {
                        doclin = Convert.ToInt32(matrix.GetCellSpecific("110", i + 1).Value.Trim());
                    }
                    catch
                    {
                        doclin = Convert.ToInt32(matrix.GetCellSpecific("310001020", i + 1).Value.Trim());
                    }
                }

                // The three U_ columns must exist on the matrix for every kept row.
                var ClassNumber = matrix.GetCellSpecific("U_Classification", i + 1);
                RevNumber = (matrix.GetCellSpecific("U_Revision", i + 1).Value.Trim());
                RevName = (matrix.GetCellSpecific("U_RevisionName", i + 1).Value.Trim());
                classific = (ClassNumber.Value.Trim());

                var d = new BatchGenerateItem();
                d.DocLine = doclin;
                d.ItemCode = Line;
                d.Classification = classific;
                d.Quantity = quantity;
                d.Revision = RevNumber;
                d.RevisionDscRiption = RevName; ;
                data.Add(d);
            }
            else if (!string.IsNullOrEmpty(Line) && CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, Line) == "S")
            {
                var o = matrix.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item4, i + 1);
                double quantity = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(o.Value.Trim());
                var ClassNumber = matrix.GetCellSpecific("U_Classification", i + 1);
                string RevNumber = (matrix.GetCellSpecific("U_Revision", i + 1).Value.Trim());
                string RevName = (matrix.GetCellSpecific("U_RevisionName", i + 1).Value.Trim());
                string classific = (ClassNumber.Value.Trim());
                int doclin;
                if (frm.TypeEx == "1474000006" || frm.TypeEx == "1474000001")
                {
                    string WhsDoc;
                    var TableWhs = new Dictionary<string, string>()
                    {
                        { "1474000006","1470000109"},
                        { "1474000001","1470000015"}
                    };
                    TableWhs.TryGetValue(frm.TypeEx, out WhsDoc);
                    doclin = Convert.ToInt32(matrix.GetCellSpecific(WhsDoc, i + 1).Value.Trim());
                }
                else
                {
                    try
                    {
                        doclin = Convert.ToInt32(matrix.GetCellSpecific("110", i + 1).Value.Trim());
                    }
                    catch
                    {
                        doclin = Convert.ToInt32(matrix.GetCellSpecific("310001020", i + 1).Value.Trim());
                    }
                }

                var d = new BatchGenerateItem();
                d.DocLine = doclin;
                d.ItemCode = Line;
                d.Classification = classific;
                d.Quantity = quantity;
                d.Revision = RevNumber;
                d.RevisionDscRiption = RevName; ;
                data.Add(d);
            }
        }

        // Replaces the shared list even when no row qualified, leaving an empty list.
        OnOpenBatchSelectorData = data;
    }
}
