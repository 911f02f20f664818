/*
 * Normalizes time entries on a form before their validation is accepted, for the "psdt" edit field
 * and for columns of grid "9". Grid columns SchTime, DelTime and ReqTime are always handled; any
 * other grid column is handled only when its user-defined field is numeric with edit type "T".
 * Each branch reads the raw entry and passes it to ConvertAndValidateTimeEntryForSAPFormat. It
 * cancels the event when conversion reports a type error, and otherwise writes the converted value
 * back. The shared MyChange flag is raised around each write-back so that a nested call made while
 * writing skips conversion.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.SettingsDefinition;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Items and columns that match no branch pass through without any change to the bubble
        /// flag.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "psdt")
            {
                // MyChange is true only while this handler is writing a converted value, so a
                // nested call here does nothing.
                if (!MyChange)
                {
                    Form form = itemEvent.CurrentForm;
                    bool typeEx = false;
                    // Freezing stops redraws during the update, and the finally block unfreezes
                    // the form on every exit path, including the early return on a bad entry.
                    form.Freeze(true);
                    try
                    {
                        string time = (form.Items.Item(itemEvent.ItemUID).Specific as EditText).Value.Trim();
                        // typeEx comes back true when the text cannot be read as a time; result
                        // holds the SAP-format text used for the write-back.
                        string result = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(time, out typeEx);
                        if (typeEx)
                        {
                            // Cancelling the bubble rejects the validation, and the converted
                            // value is never written.
                            SetBubbleEvent(false);
                            return;
                        }
                        // The flag is raised before the Value assignment so any validate event
                        // that the assignment triggers skips this branch.
                        MyChange = true;
                        (form.Items.Item(itemEvent.ItemUID).Specific as EditText).Value = result;
                        MyChange = false;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "SchTime")
            {
                if (!MyChange)
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("Data");
                    // The event row is a grid row, which can differ from the DataTable row when
                    // the grid is sorted or grouped, so it is mapped before reading.
                    int rowIndex = (form.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    // Because the value is dynamic, the conversion call below is bound at runtime
                    // to the value's actual type.
                    dynamic value = dt.GetValue("SchTime", rowIndex);
                    bool typeEx = false;
                    form.Freeze(true);
                    try
                    {
                        dynamic result = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(value, out typeEx);
                        if (typeEx)
                        {
                            SetBubbleEvent(false);
                            return;
                        }

                        MyChange = true;
                        // Writing to the DataTable rather than to the cell updates the grid
                        // through its data source.
                        dt.SetValue("SchTime", rowIndex, result);
                        MyChange = false;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "DelTime")
            {
                if (!MyChange)
                {
                    // Same steps as the SchTime branch, applied to the DelTime column.
                    Form form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("Data");
                    int rowIndex = (form.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic value = dt.GetValue("DelTime", rowIndex);
                    bool typeEx = false;
                    form.Freeze(true);
                    try
                    {
                        dynamic result = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(value, out typeEx);
                        if (typeEx)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                        MyChange = true;
                        dt.SetValue("DelTime", rowIndex, result);
                        MyChange = false;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "9" && itemEvent.ColUID == "ReqTime")
            {
                if (!MyChange)
                {
                    // Same steps as the SchTime branch, applied to the ReqTime column.
                    Form form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("Data");
                    int rowIndex = (form.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic value = dt.GetValue("ReqTime", rowIndex);
                    bool typeEx = false;
                    form.Freeze(true);
                    try
                    {
                        dynamic result = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(value, out typeEx);
                        if (typeEx)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                        MyChange = true;
                        dt.SetValue("ReqTime", rowIndex, result);
                        MyChange = false;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "9" && !MyChange)
            {
                // Columns other than SchTime, DelTime and ReqTime are user-defined fields of
                // @DORBEFEN_OMOR; the grid column ID carries a two-character prefix before the field
                // alias, so Substring(2) yields the AliasID looked up in CUFD.
                string typeId = QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_OMOR", itemEvent.ColUID.Substring(2) });
                // EditType is queried only for numeric fields, and it is null otherwise. For
                // example, ColUID "U_StartTm" gives the alias "StartTm", and a row in CUFD with
                // TypeID "N" and EditType "T" marks that field as a time.
                string editType = typeId == "N" ? QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "EditType", new string[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_OMOR", itemEvent.ColUID.Substring(2) }) : null;
                // Fields that are not time fields fall through, so no conversion or cancellation
                // happens for them.
                if (typeId == "N" && editType == "T")
                {
                    Form form = itemEvent.CurrentForm;
                    DataTable dt = form.DataSources.DataTables.Item("Data");
                    int rowIndex = (form.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    // The value is read by ColUID, so this relies on the grid column ID matching
                    // the DataTable column name.
                    dynamic value = dt.GetValue(itemEvent.ColUID, rowIndex);
                    bool typeEx = false;
                    form.Freeze(true);
                    try
                    {
                        dynamic result = DateAndTimeConversionsToolClass.ConvertAndValidateTimeEntryForSAPFormat(value, out typeEx);
                        if (typeEx)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                        MyChange = true;
                        // The write-back uses the same guard as the fixed columns, so a nested
                        // validation skips the lookup and conversion.
                        dt.SetValue(itemEvent.ColUID, rowIndex, result);
                        MyChange = false;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }
    }
}
