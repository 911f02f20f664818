// Stand-in for the ERP's DI API (SAPbobsCOM): the blanket agreements (OOAT, item lines OAT1) as the client's sales and
// purchase blanket agreement screens write them (the DI API reaches them through a service only): the header with
// its number in the agreement's series, and the lines.
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public partial class BlanketAgreements : DiRecord
    {
        internal const BoObjectTypes ObjectType = (BoObjectTypes)1250000025;
        private readonly BlanketAgreements_Lines lines = new BlanketAgreements_Lines();

        internal BlanketAgreements(Company company) : base(company)
        {
        }

        internal override string HeaderTable { get { return "OOAT"; } }
        internal override string KeyColumn { get { return "AbsID"; } }
        internal override string ObjectCode { get { return "1250000025"; } }
        internal override IEnumerable<DiRowLines> LineSets { get { yield return lines; } }

        internal override object BeforeAdd(NpgsqlCommandFactory f)
        {
            S(KeyColumn, NextKey(f, HeaderTable, KeyColumn));
            S("Number", DocumentTables.NextDocNum(f, HeaderTable, ObjectCode, G("Series", 0)));
            return G<object>(KeyColumn, null);
        }
    }

    public partial class BlanketAgreements_Lines : KeyedLines
    {
        internal override string Table { get { return "OAT1"; } }
        internal override string KeyColumn { get { return "AgrNo"; } }
        internal override string OrderColumn { get { return "AgrLineNum"; } }
    }
}
