/*
 * Handles a manufacturing order operation-bind form event by filling display columns of a UI data
 * table from a manufacturing order's lines, and maps text codes to item directions. For each table
 * row, the row's type code picks one of the order's line collections, and the row's base line
 * number finds the matching line. That line's sequence and description are then written back into
 * the row. Rows whose line is not found, or whose code is unknown, get sequence 0 and an empty
 * name.
 */
using System;
using System.Data;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Databases;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.CustomClass.ManufacturingOrderOpBind;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        void FillSequenceAndDscription(SAPbouiCOM.DataTable dt, IManufacturingOrder udo)
        {
            // The row count is read once before the loop, so rows added during filling are not
            // visited.
            for (int i = dt.Rows.Count, row = 0; row < i; row++)
            {
                int baseLine = dt.GetValue("U_BaseLine", row);
                string itemDirection = dt.GetValue("U_ItemType", row);

                string itemName                             = string.Empty;
                int    sequence                             = 0;

                switch (itemDirection)
                {
                    case "IT":
                        // The first line whose U_LineNum equals the base line wins, and any later
                        // duplicates are ignored.
                        var item = udo.Items.FirstOrDefault(p => p.U_LineNum == baseLine);        
                        if (item != null)
                        {
                            itemName = item.U_Description;
                            sequence = item.U_Sequence;
                        }
                        break;
                    case "SC":
                        var scrap = udo.Scraps.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (scrap != null)
                        {
                            itemName = scrap.U_Description;
                            sequence = scrap.U_Sequence;
                        }
                        break;
                    case "CP":
                        var co = udo.Coproducts.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (co != null)
                        {
                            itemName = co.U_Description;
                            sequence = co.U_Sequence;
                        }
                        break;
                    case "PH":
                        var ph = udo.Phantoms.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (ph != null)
                        {
                            itemName = ph.U_Description;
                            sequence = ph.U_Sequence;
                        }
                        break;
                }

                // The sequence is stored as text, so a row with no match gets "0".
                dt.SetValue("U_Sequence", row, sequence.ToString());
                dt.SetValue("ItemName", row, itemName);
            }
        }

        public static ItemDirection GetItemDirectionFormString(string type)
        {
            // Matching ignores case, so "I", "in" or "IN" give In, while any other text, such as
            // "out", "x" or an empty string, gives Out; a null type throws.
            switch (type.ToLowerInvariant())
            {
                case "i":
                case "in":
                   return ItemDirection.In; 
                default:
                   return  ItemDirection.Out;
            }
        }
    }
}
