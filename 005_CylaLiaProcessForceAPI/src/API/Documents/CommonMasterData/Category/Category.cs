/*
 * Binds a category to its UDO and table as a bean that registers no child lines; each property
 * passes straight through to the base Get and Set. Besides the five string columns it shares with
 * a class, it carries U_ClassCode, the one column a class lacks.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.CommonMasterData.Category
{
    [UDOObject(ObjectTypes.Category, ObjectTypes.DORBEFEN_OCTG)]
    public class Category : UDOBean, ICategory
    {
        public Category(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Category"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCTG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Entity { get { return Get<string>(); } set { Set(value); } }
        public string U_OutOfService { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
    }
}
