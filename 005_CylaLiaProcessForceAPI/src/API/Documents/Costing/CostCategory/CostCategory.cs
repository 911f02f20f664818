/*
 * Binds a cost category row, with no child lines, to table DORBEFEN_OCCT; UDOCode and TableName
 * return the same string. All seven columns are strings passed through the base Get and Set, so
 * U_Active and U_Default hold raw text rather than a bool or YesNoType.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostCategory
{
    // The UDO is registered under its table's name (001 CostCategoryTable: no code of its own).
    [UDOObject(ObjectTypes.CostCategory, ObjectTypes.Costing_CostCategory)]
    public class CostCategory : UDOBean, ICostCategory
    {
        public CostCategory(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OCCT"; }
        }

        /// <summary>
        /// A change here leaves UDOCode as it is, since each override returns its own literal.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_OCCT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_CostCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CostName { get { return Get<string>(); } set { Set(value); } }
        public string U_Active { get { return Get<string>(); } set { Set(value); } }
        public string U_Default { get { return Get<string>(); } set { Set(value); } }
        public string U_DfltCostPriceList { get { return Get<string>(); } set { Set(value); } }
    }
}
