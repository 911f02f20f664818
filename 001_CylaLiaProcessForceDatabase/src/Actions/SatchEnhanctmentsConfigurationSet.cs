/*
 * Sets starting values for eight issue-type and default-status columns of "@DORBEFEN_CONFIG": 'N'
 * for the four issue fields, 'R' for both BS fields and 'P' for both QCS fields. The same
 * quoted-identifier statement is used for MS SQL and HANA, and other database types run nothing.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using CylaLia.Core.DI.Setup.Actions;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.ProcessForce.API;
    using CylaLia.Core.DI;
    using CylaLia.Core.Connection;
  
    [ExecuteInstallAction(1.7940)]
    public class SatchEnhanctmentsConfigurationSet : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string updateManIssTypeSQL = string.Empty;
            switch (ConnectionHolder.DbType)
            {
                case CylaLia.Core.Connection.DatabaseType.MsSql:
                    // A row is updated only when all eight columns are null. A row with even one
                    // of them set keeps every value as it is.
                    updateManIssTypeSQL = "update  \"@DORBEFEN_CONFIG\" set \"U_ManIssType\"='N',\"U_ManIssVis\"='N',\"U_BackIssType\"='N',\"U_BackIssVis\"='N',\"U_SapDfBS\"='R',\"U_SapDfQCS\"='P',\"U_PFDfBS\"='R',\"U_PFDfQCS\"='P' where \"U_ManIssType\" is null and \"U_ManIssVis\" is null and \"U_BackIssType\" is null and \"U_BackIssVis\" is null and \"U_SapDfBS\" is null and \"U_SapDfQCS\" is null and \"U_PFDfBS\" is null and \"U_PFDfQCS\" is null";
                    break;
                case CylaLia.Core.Connection.DatabaseType.Hana:
                    updateManIssTypeSQL = "update  \"@DORBEFEN_CONFIG\" set \"U_ManIssType\"='N',\"U_ManIssVis\"='N',\"U_BackIssType\"='N',\"U_BackIssVis\"='N',\"U_SapDfBS\"='R',\"U_SapDfQCS\"='P',\"U_PFDfBS\"='R',\"U_PFDfQCS\"='P' where \"U_ManIssType\" is null and \"U_ManIssVis\" is null and \"U_BackIssType\" is null and \"U_BackIssVis\" is null and \"U_SapDfBS\" is null and \"U_SapDfQCS\" is null and \"U_PFDfBS\" is null and \"U_PFDfQCS\" is null";

                    break;

                default:
                    // Unsupported database types skip the update and report an empty result.
                    return new Result();
            }
            // Exceptions thrown by DoQuery are not caught and propagate out of Run.
            SAPbobsCOM.Recordset rs = ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

            rs.DoQuery(updateManIssTypeSQL);

            return new Result();

        }
    }
}
