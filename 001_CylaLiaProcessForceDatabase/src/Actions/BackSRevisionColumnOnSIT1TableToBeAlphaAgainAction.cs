/*
 * Turns the SRevision column of @DORBEFEN_SIT1 back into an alphanumeric field when CUFD still
 * records it with type M. The column change is tried once; on failure, the DI connection is
 * re-established and the same call is repeated. A second failure, or any exception, is added to
 * the returned Result as an error instead of being thrown.
 */
using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// The attribute ties this action to install version 3.751.
    /// </summary>
    [ExecuteInstallAction(3.751)]
    class BackSRevisionColumnOnSIT1TableToBeAlphaAgainAction : SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            Core.Exceptions.Result result = new Core.Exceptions.Result();
            // Runs only while SRevision on @DORBEFEN_SIT1 still has the memo type M. Once it is
            // alphanumeric the step does nothing.
            if (Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new string[] { "@DORBEFEN_SIT1", "SRevision" }) == "M")
            {
                try
                {
                    // The result of this call, not an exception, decides whether a retry is
                    // needed.
                    bool success = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_SIT1", "SRevision", 0, -1, 20, 20);
                    if (!success)
                    {
                        // Only one retry is made, using exactly the same arguments after
                        // reconnecting.
                        Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();
                        success = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_SIT1", "SRevision", 0, -1, 20, 20);
                    }
                    // Throwing here sends the failure to the catch below, so it reaches the caller
                    // as an Error entry.
                    if (!success) throw new Exception(string.Format("Changing type of field named {0} at table {1} into alphanumerical have failed.", "SRevision", "@DORBEFEN_SIT1"));

                }
                catch (Exception ex)
                {
                    // Errors from the type lookup are outside this try and are not caught here.
                    result.Add(new Core.Exceptions.Error(ex.Message));
                }
            }
            return result;
        }
    }
}
