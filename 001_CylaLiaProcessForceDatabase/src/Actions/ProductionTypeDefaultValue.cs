/*
 * Sets U_ProdType to 'I' where it is null on @DORBEFEN_OBOM and @DORBEFEN_OMOR. Each query is
 * chosen by a switch on the database type. SQL Server and HANA get the same double-quoted text,
 * and any other type returns an empty result before anything runs. One recordset runs both updates
 * and is released at the end.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.804)]
    public class ProductionTypeDefaultValue : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            var sql = string.Empty;
            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.dst_MSSQL:
                    // Double-quoted identifiers are accepted by HANA, and by SQL Server under its
                    // default QUOTED_IDENTIFIER setting, so this text serves both branches.
                    sql = "update  \"@DORBEFEN_OBOM\" set \"U_ProdType\"='I' where \"U_ProdType\" is null";
                    break;

                case DatabaseType.dst_HANADB:
                    sql = "update  \"@DORBEFEN_OBOM\" set \"U_ProdType\"='I' where \"U_ProdType\" is null";
                    break;

                default:
                    return new Result();
            }
            // The recordset is created only after the type check, so the early return has no COM
            // object to release.
            Recordset oRecordset = (Recordset)ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);
            oRecordset.DoQuery(sql);
            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.dst_MSSQL:
                    sql = "update  \"@DORBEFEN_OMOR\" set \"U_ProdType\"='I' where \"U_ProdType\" is null";
                    break;

                case DatabaseType.dst_HANADB:
                    sql = "update  \"@DORBEFEN_OMOR\" set \"U_ProdType\"='I' where \"U_ProdType\" is null";
                    break;

                default:
                    return new Result();
            }
            // This second update runs only if the first DoQuery returned without throwing.
            oRecordset.DoQuery(sql);
            Core.DI.Tools.Memory.ReleaseComObject(oRecordset);
            return new Result();
        }
    }
}
