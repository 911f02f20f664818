/*
 * Holds one pick document's rows and a cursor over them, and turns Up and Down requests into moves
 * of either that cursor or the cursor inside the selected row. The mode given at construction
 * decides which. With BinManageType.None the user steps between document rows. With Batches or
 * Serials the current row takes the step and also supplies the counter shown to the user.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model
{
    using System.Collections.Generic;

    using PostSharp.Patterns.Diagnostics;

    [Log]
    internal class BinUIAllocation
    {
        private int _currentPosition;

        internal BinUIAllocation(BinManageType mode)
        {
            Mode = mode;
            DocumentRows = new List<BinUIAllocationReqItem>();
        }

        internal string DocNum { get; set; }

        internal int TotalDocumentRows { get; set; }

        internal BinManageType Mode { get; private set; }

        internal int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }

            set
            {
                // Any index at or past the row count wraps back to 0, so with an empty list every
                // assignment stores 0.
                if (value < DocumentRows.Count)
                {
                    _currentPosition = value;
                }
                else
                {
                    _currentPosition = 0;
                }
            }
        }

        internal int PickedCurrentPosition
        {
            get
            {
                return DocumentRows[CurrentPosition].CurrentPosition;
            }
        }

        internal void Up()
        {
            if (Mode == BinManageType.None)
            {
                // Stops at the last row rather than relying on the setter's wrap: with 3 rows, Up
                // at position 2 stays at 2.
                if (CurrentPosition < DocumentRows.Count - 1)
                {
                    CurrentPosition++;
                }

                return;
            }

            DocumentRows[CurrentPosition].Up();
        }

        internal void Down()
        {
            if (Mode == BinManageType.None)
            {
                if (CurrentPosition > 0)
                {
                    CurrentPosition--;
                }
            }
            else
            {
                DocumentRows[CurrentPosition].Down();
            }
        }

        internal int GetTotalRows()
        {
            switch (Mode)
            {
                case BinManageType.Batches:
                    // Batches and Serials count the picked entries of the current row, and any
                    // mode not listed falls through to 0.
                    return DocumentRows[CurrentPosition].Picked.Count;
                case BinManageType.Serials:
                    return DocumentRows[CurrentPosition].Picked.Count;
                case BinManageType.None:
                    return TotalDocumentRows;
            }

            return 0;
        }

        internal int GetDisplayCurrentRow()
        {
            switch (Mode)
            {
                case BinManageType.Batches:
                    return DocumentRows[CurrentPosition].CurrentPosition + 1;
                case BinManageType.Serials:
                    return DocumentRows[CurrentPosition].CurrentPosition + 1;
                case BinManageType.None:
                    // None shows the row's own LineNum, while the other two modes turn the
                    // zero-based inner cursor into a 1-based counter.
                    return DocumentRows[CurrentPosition].LineNum;
            }

            return 0;
        }

        internal List<BinUIAllocationReqItem> DocumentRows { get; private set; }
    }
}
