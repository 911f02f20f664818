/*
 * Fills the originator, owner and contact person name columns of "@DORBEFEN_OCPL" from the
 * employee table OHEM and the contact table OCPR, choosing the SQL text by database type. Each
 * update writes only rows whose target name column is still null, so a row that already has a name
 * keeps it, and running the action again changes nothing already set. The three statements run in
 * order on one recordset, which is released in every case.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction(3.2026)]
    class CopyPersonsDataToCTPFOCPL : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string originSqlQuery = string.Empty;
            string ownerSqlQuery = string.Empty;
            string contactPersonSqlQuery = string.Empty;
            // MSSQL builds the full name with + and lists only OHEM or OCPR in its FROM clause,
            // while the HANA text also lists "@DORBEFEN_OCPL" there and joins strings with ||. In
            // both, firstName "A" and lastName "B" give "A B".
            switch (CylaLia.Core.Connection.ConnectionHolder.DbType)
            {
                case Core.Connection.DatabaseType.dt_MSSQL:
                    originSqlQuery = "UPDATE \"@DORBEFEN_OCPL\"   SET \"@DORBEFEN_OCPL\".U_OriginNam = ohm.firstName + ' ' + ohm.lastName  FROM OHEM  ohm where ohm.empID =  \"@DORBEFEN_OCPL\".U_Originator and \"@DORBEFEN_OCPL\".U_OriginNam is null";
                    ownerSqlQuery = "UPDATE \"@DORBEFEN_OCPL\"   SET \"@DORBEFEN_OCPL\".U_OwnerNam = ohm.firstName + ' ' + ohm.lastName  FROM OHEM  ohm where ohm.empID = \"@DORBEFEN_OCPL\".U_Owner and \"@DORBEFEN_OCPL\".U_OwnerNam is null";
                    contactPersonSqlQuery = "UPDATE \"@DORBEFEN_OCPL\"   SET \"@DORBEFEN_OCPL\".U_ConPerNam = ocp.Name  FROM OCPR  ocp where ocp.CntctCode = \"@DORBEFEN_OCPL\".U_BpContactCode and \"@DORBEFEN_OCPL\".U_ConPerNam is null";
                    break;
                case Core.Connection.DatabaseType.dt_HANADB:
                    originSqlQuery = "UPDATE \"@DORBEFEN_OCPL\"   SET \"@DORBEFEN_OCPL\".\"U_OriginNam\" = \"ohm\".\"firstName\" || ' ' || \"ohm\".\"lastName\"  FROM \"@DORBEFEN_OCPL\", \"OHEM\" as \"ohm\" where \"ohm\".\"empID\" = \"@DORBEFEN_OCPL\".\"U_Originator\" and \"@DORBEFEN_OCPL\".\"U_OriginNam\" is null;";
                    ownerSqlQuery = "UPDATE \"@DORBEFEN_OCPL\"   SET \"@DORBEFEN_OCPL\".\"U_OwnerNam\" = \"ohm\".\"firstName\" || ' ' || \"ohm\".\"lastName\"  FROM \"@DORBEFEN_OCPL\", \"OHEM\" as  \"ohm\" where \"ohm\".\"empID\" = \"@DORBEFEN_OCPL\".\"U_Owner\" and \"@DORBEFEN_OCPL\".\"U_OwnerNam\" is null;";
                    contactPersonSqlQuery = "UPDATE \"@DORBEFEN_OCPL\"   SET \"@DORBEFEN_OCPL\".\"U_ConPerNam\" = \"ocp\".\"Name\"  FROM \"@DORBEFEN_OCPL\", \"OCPR\" as \"ocp\" where \"ocp\".\"CntctCode\" = \"@DORBEFEN_OCPL\".\"U_BpContactCode\" and \"@DORBEFEN_OCPL\".\"U_ConPerNam\" is null;";
                    break;
                default:
                    // For any other database type nothing is queried and an empty result is
                    // returned.
                    return new Core.Exceptions.Result();
            }

            // The recordset comes from the company for this action's Token and serves all three
            // queries in turn.
            SAPbobsCOM.Recordset recordset = Core.Connection.ConnectionHolder.GetCompany(Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // An exception from any of the three queries is passed on to the caller, and it
            // also stops the queries that come after it.
            try
            {
                recordset.DoQuery(originSqlQuery);
                recordset.DoQuery(ownerSqlQuery);
                recordset.DoQuery(contactPersonSqlQuery);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordset);
            }

            return new Core.Exceptions.Result();
        }
    }
}
