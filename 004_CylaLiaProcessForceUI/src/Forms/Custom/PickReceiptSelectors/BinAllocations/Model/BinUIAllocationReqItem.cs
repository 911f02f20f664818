/*
 * Holds one requested item line: its code, warehouse and line number, the rows picked for it, and
 * a cursor over those rows. ManageBy is looked up once from ItemCode and then cached. Up and Down
 * move the cursor one step and keep it within Picked, but pin it to 0 when ManageBy is "N".
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations.Model
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using CylaLia.Core.DI.Tools;

    internal class BinUIAllocationReqItem
    {
        private string _manageType;

        private int _currentPosition;

        internal BinUIAllocationReqItem()
        {
            _manageType = "";
            this.Picked = new List<BinUIAllocationRow>();
        }

        #region Properties
        internal string ItemCode { get; set; }

        internal string WhsCode { get; set; }

        internal int LineNum { get; set; }

        /// <summary>
        /// The lookup runs on first read and needs ItemCode already set. An empty result is not
        /// cached, so the next read looks it up again.
        /// </summary>
        internal string ManageBy
        {
            get
            {
                if (string.IsNullOrEmpty(_manageType))
                {
                    _manageType = ItemUtils.GetItemManageType(string.Empty, ItemCode);
                }

                return _manageType;
            }
        }

        internal List<BinUIAllocationRow> Picked { get; private set; }
        #endregion Properties

        #region Methods
        internal int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }

            // Any out-of-range value resets the cursor to 0 rather than clamping it. With 3 rows,
            // setting 5 gives 0, not 2. While Picked is empty, every value gives 0.
            set
            {
                if (value >= 0 && value < this.Picked.Count)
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
            if (this.ManageBy == "N")
            {
                this.CurrentPosition = 0;
            }
            else
            {
                // Stops at the last index. With 3 rows, repeated Up calls go 0, 1, 2 and then stay
                // at 2.
                if (this.CurrentPosition < this.Picked.Count - 1)
                {
                    this.CurrentPosition++;
                }
            }
        }

        internal void Down()
        {
            if (this.ManageBy == "N")
            {
                this.CurrentPosition = 0;
            }
            else
            {
                // Stops at 0, so Down never reaches the setter's reset path.
                if (this.CurrentPosition > 0)
                {
                    this.CurrentPosition--;
                }
            }
        }
        #endregion Methods
    }
}
