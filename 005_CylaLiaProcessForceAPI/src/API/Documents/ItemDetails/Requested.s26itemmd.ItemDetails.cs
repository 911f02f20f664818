using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    // The members the item master data screen's data handler uses: a revision's default flags and
    // planning fields (DORBEFEN_IDT1, as 001 names them), the mark that lets a save give the item
    // details another item code (a renamed item), and the save that only brings the inventory lines
    // in step with the item's warehouses.
    public partial interface IItemDetails
    {
        /// <summary>Lets the next Update save a changed U_ItemCode (the item was renamed).</summary>
        void MarkIntentionalItemCodeChange();
    }

    public partial interface IItemDetailsRevisions
    {
        YesNoType U_IsMrpDefault { get; set; }
        YesNoType U_IsCostingDefault { get; set; }
        string U_ComponentWH { get; set; }
        string U_ILeadTimeScope { get; set; }
    }

    public partial class ItemDetails
    {
        private bool itemCodeChangeIntended;

        /// <summary>
        /// When set, Update refreshes the item's inventory lines (one per revision and warehouse of the
        /// item, ItemDetailsQueries.UpdateInventoryLines) instead of saving the object.
        /// </summary>
        public bool IsUpdateBySQLProcedure { get; set; }

        public void MarkIntentionalItemCodeChange()
        {
            itemCodeChangeIntended = true;
        }

        /// <summary>
        /// An item details record belongs to its item: a save that changes U_ItemCode is refused
        /// unless the change was marked as intended (MarkIntentionalItemCodeChange, for one save).
        /// </summary>
        public override int Update()
        {
            if (IsUpdateBySQLProcedure)
            {
                Queries.Query.ItemDetailsQueries.UpdateInventoryLines(Token, U_ItemCode);
                return 0;
            }
            string savedItemCode = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "U_ItemCode", "Code", Code);
            if (!itemCodeChangeIntended && !string.IsNullOrEmpty(savedItemCode) && savedItemCode != U_ItemCode)
            {
                ErrorDescription = string.Format("The item details of the item {0} cannot take the item code {1}.", savedItemCode, U_ItemCode);
                return -1;
            }
            itemCodeChangeIntended = false;
            return base.Update();
        }
    }

    public partial class ItemDetailsRevisions
    {
        public YesNoType U_IsMrpDefault { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_IsCostingDefault { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_ComponentWH { get { return Get<string>(); } set { Set(value); } }
        public string U_ILeadTimeScope { get { return Get<string>(); } set { Set(value); } }
    }
}
