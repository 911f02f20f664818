/*
 * Tracks a cursor over a document's rows for bin allocation and reports position and totals for
 * display. Its behavior depends on the BinManageType mode fixed at construction. In None mode, Up
 * and Down move this object's own row cursor; in any other mode they are passed to the selected
 * row, which keeps its own cursor over its picked entries. Up, Down, PickedCurrentPosition,
 * GetDisplayCurrentRow, and GetTotalRows in Batches or Serials mode all index the selected row, so
 * DocumentRows must hold at least one row before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Util;
using CylaLia.Core.UI.LookUpForms;
using CylaLia.Core.UI;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Model;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model
{
    [DetailedLog]
    internal class BinUIAllocation
    {
        internal BinUIAllocation(BinManageType mode)
        {
            Mode = mode;
            DocumentRows = new List<BinUIAllocationReqItem>();
        }

        internal string DocNum { get; set; }

        internal List<BinUIAllocationReqItem> DocumentRows { get; private set; }

        internal int TotalDocumentRows { get; set; }

        private int _currentPosition;

        internal int CurrentPosition
        {
            get { return _currentPosition;}
            set
            {
                // Any out-of-range value resets the cursor to the first row instead of throwing.
                // This covers -1 and any value at or past the row count, and with an empty list it
                // gives 0.
                if (value >= 0 && value < DocumentRows.Count)
                    _currentPosition = value;
                else
                    _currentPosition = 0;
            }
        }

        internal BinManageType Mode { get; private set; }

        internal int PickedCurrentPosition {
            get {
              return  DocumentRows[CurrentPosition].CurrentPosition;
            }
        }

        internal void Up()
        {
            switch (Mode)
            {
                case BinManageType.None:
                    // Stops at the last row. With 3 rows at position 2, the check 2 < 2 fails and
                    // the cursor stays put.
                    if(CurrentPosition < DocumentRows.Count - 1)
                        CurrentPosition++;
                    break;
                default:
                    DocumentRows[CurrentPosition].Up();
                    break;
            }
            
        }

        internal void Down()
        {
            switch (Mode)
            {
                case BinManageType.None:
                    if (CurrentPosition > 0)
                        CurrentPosition--;
                    break;
                default:
                    DocumentRows[CurrentPosition].Down();
                    break;
            }
        }

        internal int GetTotalRows()
        {
            switch (Mode)
            {
                case BinManageType.None:
                    // Returns the TotalDocumentRows property, which is assigned from outside
                    // rather than computed from DocumentRows.Count, so the two values can differ.
                    return TotalDocumentRows;
                case BinManageType.Batches:
                case BinManageType.Serials:
                    return DocumentRows[CurrentPosition].Picked.Count;
                default:
                    return 0;
            }
        }

        internal int GetDisplayCurrentRow()
        {
            switch (Mode)
            {
                case BinManageType.None:
                    return DocumentRows[CurrentPosition].LineNum; 
                case BinManageType.Batches:
                case BinManageType.Serials:
                    // The selected row's zero-based cursor is shown one-based, so position 0
                    // displays as 1.
                    return DocumentRows[CurrentPosition].CurrentPosition + 1;
                default:
                    return 0;
            }
            
        }
    }
}
