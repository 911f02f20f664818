/*
 * Represents one requested item line together with the rows picked for it, and keeps a cursor
 * (CurrentPosition) that Up and Down move through Picked. ManageBy is fetched from ItemUtils on
 * first read and cached, and when it equals "N", both moves reset the cursor to 0 instead of
 * stepping.
 */
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations.Model
{
    [Log]
    internal class BinUIAllocationReqItem
    {
        private string _manageType = "";
        private int _currentPosition = 0;

        internal BinUIAllocationReqItem()
        {
            Picked = new List<BinUIAllocationRow>();
        }

        internal string ItemCode { get; set; }
        internal string WhsCode { get; set; }
        internal int LineNum { get; set; }

        internal string ManageBy
        {
            get
            {
                // An empty result is not cached, so each later read repeats the lookup until a
                // non-empty type comes back.
                if (string.IsNullOrEmpty(_manageType))
                {
                    _manageType = ItemUtils.GetItemManageType(string.Empty, ItemCode);
                }

                return _manageType;
            }
        }

        internal int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                // A value of Picked.Count or more resets the cursor to 0; for example, with three
                // rows, setting 3 gives 0.
                if (value < Picked.Count)
                {
                    _currentPosition = value;
                }
                else
                {
                    _currentPosition = 0;
                }
            }
        }

        internal void Up()
        {
            if (ManageBy == "N")
            {
                CurrentPosition = 0;
            }
            else
            {
                // The cursor stops at the last index: with three rows it stays at 2.
                if (CurrentPosition < Picked.Count - 1)
                {
                    CurrentPosition++;
                }
            }
        }

        internal void Down()
        {
            if (ManageBy == "N")
            {
                CurrentPosition = 0;
            }
            else
            {
                // The cursor stops at 0 instead of going below it.
                if (CurrentPosition > 0)
                {
                    CurrentPosition--;
                }
            }
        }

        internal List<BinUIAllocationRow> Picked { get; private set; }
    }
}
