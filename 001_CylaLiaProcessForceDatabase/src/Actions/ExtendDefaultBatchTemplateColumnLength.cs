/*
 * Checks the CUFD TypeID of the Template column in @DORBEFEN_OBTM. When it is not 'M', the action
 * changes that column's parameters through ColumnOperationsTools. It reconnects DI before the
 * first try and again before a single retry. A second failed change, or any exception, comes back
 * as an error in the Result; otherwise a new Result is returned, including when the type is
 * already 'M'.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.15, false)]
    internal class ExtendDefaultBatchTemplateColumnLength : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string str = QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[2]
            {
                "TableID",
                "AliasID"
            }, new string[2]
            {
                "@DORBEFEN_OBTM",
                "Template"
            });
            // Only a TypeID of exactly 'M' skips the change; a null query result takes the change
            // path.
            if (!(str == "M"))
            {
                try
                {
                    // DI is reconnected before the first attempt as well, so both attempts run on
                    // a freshly reconnected connection.
                    CylaLia.Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();
                    bool columnChanged = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_OBTM", "Template", 1, -1, -1, -1);
                    if (!columnChanged)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();
                        columnChanged = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_OBTM", "Template", 1, -1, -1, -1);
                    }
                    if (!columnChanged)
                        throw new Exception("Parameters of column have been not changed.");
                    return new Result();
                }
                catch (Exception ex)
                {
                    // Any exception is caught here and returned as a single error, so it never
                    // leaves Run.
                    Result result = new Result();
                    result.Add(new CylaLia.Core.Exceptions.Error(ex.Message));
                    return result;
                }
            }
			else
			{
				return new Result();
			}
        }
    }
}
