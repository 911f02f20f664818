/*
 * Fills null U_Type values in two scrap tables with a one-letter code, sending both UPDATE
 * statements as one SQL Server batch. On SAP HANA nothing runs and an empty Result is returned.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.Actions;

namespace CylaLia.ProcessForce.Database.Actions
{
    public class UpdateScrapTypeInBOMAndMOR : SetupCustomAction
    {
        /// <summary>
        /// Only rows whose U_Type is null are touched. The CASE gives 'U' only for the quoted
        /// literal and 'T' for any other value.
        /// </summary>
        static string Query = @"update [@DORBEFEN_BOM4] set U_Type =case when U_Type='Użytkowy' then 'U' else 'T' end where U_Type is null
update [@DORBEFEN_MOR4] set U_Type =case when U_Type='Użytkowy' then 'U' else 'T' end where U_Type is null";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.SAP_HANA) return new Result();
            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            recordset.DoQuery(Query);
            Memory.ReleaseComObject(recordset);
            return new Result();
        }
    }
}
