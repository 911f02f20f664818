/*
 * Gives "@DORBEFEN_CONFIG" rows a default revision code 'code00' and name 'default' when both are
 * null, using bracketed names on MS SQL and quoted names on HANA. Other database types run
 * nothing.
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

    [ExecuteInstallAction(1.8050)]
    internal class RevisionDefaultValue : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string updateRevisionConfigSQL = string.Empty;
            switch (ConnectionHolder.DbType)
            {
                case CylaLia.Core.Connection.DatabaseType.MsSql:
                    // A row where only one of U_RevCode and U_RevName is null fails the condition
                    // and is left unchanged.
                    updateRevisionConfigSQL = "update [@DORBEFEN_CONFIG] set U_RevCode='code00' , U_RevName='default' where U_RevCode is null and U_RevName is null";
                    break;
                case CylaLia.Core.Connection.DatabaseType.Hana:
                    updateRevisionConfigSQL = "update \"@DORBEFEN_CONFIG\" set \"U_RevCode\"='code00' , \"U_RevName\"='default' where \"U_RevCode\" is null and \"U_RevName\" is null";
                    break;

                default:
                    return new Result();
            }
            // Errors from DoQuery are not caught here and reach the caller.
            SAPbobsCOM.Recordset rs = ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

            rs.DoQuery(updateRevisionConfigSQL);

            return new Result();



        }
    }
}
