/*
 * Validates and normalizes time entries on the form whose type the EnableEvent attribute names,
 * before the entry is accepted. OnValidateBefore chooses a branch by item and column: the edit
 * text psdt, the grid 9 columns SchTime, DelTime and ReqTime, or another grid 9 column backed by a
 * numeric user field with time edit type. Each branch passes the entered value through
 * ConvertAndValidateTimeEntryForSAPFormat and then either cancels the event on error or writes the
 * converted value back. The inherited MyChange flag is raised around each write-back, and every
 * branch requires it to be false, so a validate that arrives during that write is not handled
 * again.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using Core.UI.Attributes;
    using Core.UI.Events;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Tools;
    using System;
    using SAPbouiCOM;

    /// <summary>
    /// The attribute argument names the form type whose item events this handler takes.
    /// </summary>
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a validated value is accepted, and calling SetBubbleEvent(false) here
        /// rejects the entry, which is how an invalid time is refused in every branch.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "psdt" && !MyChange)
            {
                // Freezing stops the form repainting while the value is rewritten, and the finally
                // block unfreezes it on every exit, including the early return on error.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    // Reads the typed text straight from the edit text and trims it before
                    // conversion, so ' 930 ' is passed on as '930'.
                    string sValue = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value.Trim();
                    bool error = false;
                    string val = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(sValue, out error);
                    if (error)
                    {
                        // Cancels the validate so the bad value is not accepted, and nothing is
                        // written back.
                        SetBubbleEvent(false);
                        return;
                    }
                    // Raising MyChange before the assignment keeps this write from being taken as
                    // a new user entry by the !MyChange guard above.
                    MyChange = true;
                    (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value = val;
                    MyChange = false;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "SchTime" && !MyChange)
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    // Maps the grid row to its row in data table Data, because the displayed row
                    // need not match the table row, for instance after sorting.
                    int DataTableRowIndex = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    // The cell is read as dynamic, so the conversion overload is bound at run time
                    // from the actual type of the cell value.
                    dynamic val = dt.GetValue("SchTime", DataTableRowIndex);
                    bool error = false;

                    dynamic val2 = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(val, out error);
                    if (error)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    MyChange = true;
                    // Writes the converted value into the data table that grid 9 displays, not
                    // into the grid cell directly.
                    dt.SetValue("SchTime", DataTableRowIndex, val2);
                    MyChange = false;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "DelTime" && !MyChange)
            {
                // DelTime follows the same read, convert, then reject-or-write steps as SchTime.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    int DataTableRowIndex = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic val = dt.GetValue("DelTime", DataTableRowIndex);
                    bool error = false;

                    dynamic val2 = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(val, out error);
                    if (error)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    MyChange = true;
                    dt.SetValue("DelTime", DataTableRowIndex, val2);
                    MyChange = false;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "ReqTime" && !MyChange)
            {
                // ReqTime follows the same steps, and these three fixed columns are tested before
                // the user-field branch so they never trigger its lookups.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    int DataTableRowIndex = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic val = dt.GetValue("ReqTime", DataTableRowIndex);
                    bool error = false;

                    dynamic val2 = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(val, out error);
                    if (error)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    MyChange = true;
                    dt.SetValue("ReqTime", DataTableRowIndex, val2);
                    MyChange = false;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

            else if (itemEvent.ItemUID == "9" && !MyChange && QueryManager.ExecuteSimpleQuery<string>
                ("",
                "CUFD", "TypeID",
                new[] { "TableID", "AliasID" },
                new object[] { "@DORBEFEN_OMOR", itemEvent.ColUID.Substring(2) }) == "N" && QueryManager.ExecuteSimpleQuery<string>
                ("",
                "CUFD", "EditType",
                new[] { "TableID", "AliasID" },
                new object[] { "@DORBEFEN_OMOR", itemEvent.ColUID.Substring(2) }) == "T")
            {
                // Only reached for grid columns other than the three fixed time columns. The
                // column id minus its first two characters is taken as the alias of a user field
                // on @DORBEFEN_OMOR. Only fields with TypeID "N" and EditType "T", the numeric
                // storage with time edit type, are validated, and both lookups run on every
                // validate of such a column.
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                    int DataTableRowIndex = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    // The full column id is used as the data table column here, and only the
                    // user-field lookups drop its first two characters.
                    dynamic val = dt.GetValue(itemEvent.ColUID, DataTableRowIndex);
                    bool error = false;

                    dynamic val2 = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(val, out error);
                    if (error)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    MyChange = true;
                    // If the conversion failed, the early return above skips this write, and the
                    // finally block still unfreezes the form.
                    dt.SetValue(itemEvent.ColUID, DataTableRowIndex, val2);
                    MyChange = false;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }

        }
    }
}
