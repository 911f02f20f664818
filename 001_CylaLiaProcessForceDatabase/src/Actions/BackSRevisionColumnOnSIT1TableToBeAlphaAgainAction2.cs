/*
 * Repeats the SRevision conversion on @DORBEFEN_SIT1 from memo to alphanumeric under install
 * version 4.4305, with an extra true flag on the attribute. The sequence is the same: check the
 * CUFD type, try the change, reconnect and retry once, and report a final failure as an Error in
 * the Result.
 */
using System;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4305, true)]
    class BackSRevisionColumnOnSIT1TableToBeAlphaAgainAction2 : SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            Core.Exceptions.Result result = new Core.Exceptions.Result();
            // Runs only while SRevision on @DORBEFEN_SIT1 still has the memo type M. Once it is
            // alphanumeric the step does nothing, so running it again is harmless.
            if (Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new string[] { "@DORBEFEN_SIT1", "SRevision" }) == "M")
            {
                try
                {
                    // Success is reported through the return value, which is why the retry below
                    // checks it.
                    bool success = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_SIT1", "SRevision", 0, -1, 20, 20);
                    if (!success)
                    {
                        // Reconnecting before the single retry gives the second attempt a fresh DI
                        // connection.
                        Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();
                        success = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_SIT1", "SRevision", 0, -1, 20, 20);
                    }
                    // A second false result becomes an exception so that it is recorded by the
                    // catch block.
                    if (!success) throw new Exception(string.Format("Changing type of field named {0} at table {1} into alphanumerical have failed.", "SRevision", "@DORBEFEN_SIT1"));

                }
                catch (Exception ex)
                {
                    // The message of any exception thrown inside the try, including the one above,
                    // becomes an Error entry, and the action still returns normally.
                    result.Add(new Core.Exceptions.Error(ex.Message));
                }
            }
            return result;
        }
    }
}
