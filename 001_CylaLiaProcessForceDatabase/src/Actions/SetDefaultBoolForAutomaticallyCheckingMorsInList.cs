/*
 * Sets U_DflCbMor to 'Y' on "@DORBEFEN_CONFIG" rows where it is null or already 'Y'. A null
 * becomes 'Y', while a row holding 'N' is left as 'N'. The two texts differ only in using isnull
 * on MS SQL and ifnull on HANA.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using CylaLia.Core.DI.Setup.Actions;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Tools;

    [ExecuteInstallAction(3.1)]
    class SetDefaultBoolForAutomaticallyCheckingMorsInList : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string MSSQL = "update \"@DORBEFEN_CONFIG\" set \"U_DflCbMor\" = 'Y' where isnull(\"U_DflCbMor\", 'Y') = 'Y'";
            string HANA = "update \"@DORBEFEN_CONFIG\" set \"U_DflCbMor\" = 'Y' where ifnull(\"U_DflCbMor\", 'Y') = 'Y'";
            Result result = new Result();

            SAPbobsCOM.Recordset recordSet = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            try
            {
                if (ConnectionHolder.DbType == DatabaseType.Hana)
                    recordSet.DoQuery(HANA);
                else
                    recordSet.DoQuery(MSSQL);

                // A failing query is caught by the empty catch below. Run then returns the same
                // empty Result, so the caller sees success either way.
                return result;
            }
            catch { }
            finally
            {
                // The recordset is released on success and on failure alike.
                Memory.ReleaseComObject(recordSet);
            }
            return result;


        }
    }
}
