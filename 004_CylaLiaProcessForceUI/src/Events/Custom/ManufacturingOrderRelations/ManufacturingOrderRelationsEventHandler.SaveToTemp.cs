/*
 * Converts the rows of a form DataTable into a list of relation UI models, keeping only rows whose
 * TypeOfLine column matches one of two translated messages and skipping the rest. Each kept row is
 * copied column by column into a new model, so the result follows table order with one model per
 * kept row. A table with no rows, or with no matching rows, yields an empty list.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Services.Orders.ManufacturingOrders;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    partial class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The table must contain every column named below, because GetValue is called with each
        /// name for every kept row.
        /// </summary>
        private List<ManufacturingOrderRelationUIModel> SaveToTemp(DataTable data)
        {
            var list = new List<ManufacturingOrderRelationUIModel>();

            for (int rowIndex = 0; rowIndex < data.Rows.Count; rowIndex++)
            {
                var typeOfLine = data.GetValue("TypeOfLine", rowIndex);

                // The filter compares against the translated text for the current language, not a
                // fixed code, so a row passes only if its TypeOfLine holds that same translated
                // text.
                if (!(typeOfLine == Translation.GetTranslatedMessage("DORBEFEN_ToBeAssigned") || typeOfLine == Translation.GetTranslatedMessage("DORBEFEN_ToBeCreated")))
                {
                    continue;
                }

                // Each property takes the value of the column with the same name, and TypeOfLine
                // is read again here instead of reusing typeOfLine.
                var morRelationUIModel = new ManufacturingOrderRelationUIModel
                {
                    TypeOfLine = data.GetValue("TypeOfLine", rowIndex),
                    ChildEntry = data.GetValue("ChildEntry", rowIndex),
                    ChildNumber = data.GetValue("ChildNumber", rowIndex),
                    ChildItemCode = data.GetValue("ChildItemCode", rowIndex),
                    ChildRevision = data.GetValue("ChildRevision", rowIndex),
                    ChildQuantity = data.GetValue("ChildQuantity", rowIndex),
                    ItemCode = data.GetValue("ItemCode", rowIndex),
                    Revision = data.GetValue("Revision", rowIndex),
                    ChildCompQuantity = data.GetValue("ChildCompQuantity", rowIndex),
                    ChildLineNum = data.GetValue("ChildLineNum", rowIndex),
                    ChildType = data.GetValue("ChildType", rowIndex),
                    OnStock = data.GetValue("OnStock", rowIndex),
                    Commited = data.GetValue("Commited", rowIndex),
                    Ordered = data.GetValue("Ordered", rowIndex),
                    AssignmentQuantity = data.GetValue("AssignmentQuantity", rowIndex),
                    ParentEntry = data.GetValue("ParentEntry", rowIndex),
                    ParentNumber = data.GetValue("ParentNumber", rowIndex),
                    ParentItemCode = data.GetValue("ParentItemCode", rowIndex),
                    ParentRevision = data.GetValue("ParentRevision", rowIndex),
                    ParentQuantity = data.GetValue("ParentQuantity", rowIndex),
                    ParentCompQuantity = data.GetValue("ParentCompQuantity", rowIndex),
                    ParentLineNum = data.GetValue("ParentLineNum", rowIndex)
                };

                list.Add(morRelationUIModel);
            }

            // A new list is built on each call, so the caller owns the result.
            return list;
        }
    }
}
