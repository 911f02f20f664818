/*
 * Fills the U_StdProd column of the user table and the user-group table with 'P' wherever it is
 * still null, reconnecting DI first when the data layer is not connected. Failures are not thrown;
 * the exception message goes into the returned Result.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.8221, false)]
    internal class SetStandardProductionForUserAndDefaultsForParents : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result rslt = new Result();
            Recordset rs = null;
            try
            {
                if (CylaLia.Core.DI.Database.DataLayer.GetLayerState("") != CylaLia.Core.DI.Database.DataLayerState.Connected)
                    Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();
                string sql = @"update ""OUSR"" set ""U_StdProd"" = 'P' where ""U_StdProd"" is null";
                rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery(sql);
                // The first recordset is released and set to null before the second is created, so
                // the finally block frees only the recordset still held.
                Core.DI.Tools.Memory.ReleaseComObject(rs);
                rs = null;
                sql = @"update ""OUDG"" set ""U_StdProd"" = 'P' where ""U_StdProd"" is null";
                rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery(sql);
            }
            catch (Exception ex)
            {
                // Errors from the reconnect or from either update end up here; if the first update
                // fails, the second is not attempted.
                rslt.Add(new Core.Exceptions.Error(ex.Message));
            }
            finally
            {
                if (rs != null)
                    Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
            return rslt;
        }
    }
}
