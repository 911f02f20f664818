/*
 * Maps a counter scheme record onto a bean whose UDO code and table name are the same string.
 * Besides Code and Name, its fields are typed as enums, read and written through Get and Set like
 * the strings.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme
{
    [UDOObject(ObjectTypes.CounterScheme, ObjectTypes.DORBEFEN_OCTR, ObjectTypes.PFCounterScheme)]
    public class CounterScheme : UDOBean, ICounterScheme
    {
        public CounterScheme(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OCTR"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCTR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The table's default, OCC, is the DatabaseValue of Occurrence, the enum's first member.
        /// </summary>
        public CounterSchemeType U_Type { get { return Get<CounterSchemeType>(); } set { Set(value); } }
        public CounterSchemeUoMType U_UoMType { get { return Get<CounterSchemeUoMType>(); } set { Set(value); } }
        public YesNoType U_GoodsReceiptPo { get { return Get<YesNoType>(); } set { Set(value); } }
    }
}
