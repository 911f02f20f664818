/*
 * Extends the business-partner relations base with a numeric BaseLineNum column and a non-unique
 * index named Index on it. CreateUDOTable reuses the base table and appends the column, while the
 * CreateKeys override adds the key to the base's empty list. Because the base CreateUDOTable calls
 * CreateKeys, the key is already present when the column is appended.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations
{
    public abstract class BusinessPartnerRealtionsThirdLevelTable : BusinessPartnerRealtionsTable
    {
        protected BusinessPartnerRealtionsThirdLevelTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var table = base.CreateUDOTable();
            var field3 = new UDOTableField();
            field3.SetName("BaseLineNum");
            field3.SetDescription("Base LineNum");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            field3.SetEditSize(11);
            // Appended after the six base columns, so BaseLineNum is the seventh field.
            table.UDOFields.Add(field3);
            return table;
        }

        protected override List<IUDOTableKey> CreateKeys()
        {
            var result = base.CreateKeys();
            var key = new UDOTableKey("Index", TableName, "BaseLineNum");
            // Non-unique, so several rows may carry the same BaseLineNum value.
            key.Unique = SAPbobsCOM.BoYesNoEnum.tNO;
            result.Add(key);
            return result;
        }

    }
}
