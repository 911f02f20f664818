/*
 * Sets U_SubRatio to 1 on each pick-line row where it is null, leaving rows that already have a
 * ratio unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.8151, false)]
    internal class SubstitutesPickLine : SetupCustomAction
    {
        private string q1 = @" update  ""@DORBEFEN_POR1"" set ""U_SubRatio""=1 where ""U_SubRatio"" is null";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset rs = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                // Exceptions from the query are not caught and reach the caller, but the finally
                // block still releases the COM recordset.
                rs.DoQuery(q1);
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
