/*
 * Saves and refreshes the effective meter type form and fills in meter unit names. When item "1"
 * is pressed in update mode, OnItemPressedBefore first deletes the rows returned by
 * EffectiveMeterTypeManager.GetDeletedFormData, then saves the form rows and reloads them from the
 * database. It stops at the first error message and clears the bubble flag. When a MeterUnit combo
 * in DataMtx changes, OnComboSelectAfter looks up the unit name in OUOM and writes it to that
 * row's MtUnitName column. HandleEvent returns true only for the DORBEFEN_EMType form type.
 */
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.EffectiveMeterType;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType
{
    [EnableEvent("DORBEFEN_EMType")]
    class EffectiveMeterTypeEventHandler : ApplicationItemEvent
    {
        public EffectiveMeterTypeEventHandler():base()
        {

        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form_ = itemEvent.CurrentForm;
            try
            {
                // Only a press of item "1" while the form is in update mode is handled; in any
                // other mode the press is left alone.
                if (itemEvent.ItemUID == "1")
                    if (form_.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form_.Freeze(true);
                        try
                        {
                            string response = "";

                            // Deletions run before saves, and ClearDeletedData is called only
                            // after DeleteData returns an empty response, so a failed delete
                            // leaves the deleted entries in place.
                            var deletedEntries = EffectiveMeterTypeManager.GetDeletedFormData(form_);
                            if (deletedEntries.Count > 0)
                            {
                                // A non-empty response from DeleteData or SaveData is treated as
                                // an error message. It is shown on the status bar, the bubble flag
                                // is cleared and the method returns, which still runs both finally
                                // blocks.
                                response = EffectiveMeterTypeManager.DeleteData(deletedEntries);
                                if (!string.IsNullOrEmpty(response))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(response, BoMessageTime.bmt_Short,
                                        BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                    return;
                                }
                                else
                                {
                                    EffectiveMeterTypeManager.ClearDeletedData(form_);
                                }
                            }

                            var entries = EffectiveMeterTypeManager.GetFormData(form_);
                            if (entries.Count > 0)
                            {
                                response = EffectiveMeterTypeManager.SaveData(entries);
                                if (!string.IsNullOrEmpty(response))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(response, BoMessageTime.bmt_Short,
                                        BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                    return;
                                }

                                // After a successful save, the matrix is rebuilt from the database
                                // and an empty row is appended. When GetFormData returns no
                                // entries, no save or reload happens.
                                var currentAvailableEntries = EffectiveMeterTypeManager.GetDatabaseData();                                
                                EffectiveMeterTypeManager.LoadData(form_, currentAvailableEntries);
                                EffectiveMeterTypeManager.AddEmptyRow(form_);
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception from any manager call is shown on the status bar and
                            // also clears the bubble flag.
                            ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            form_.Freeze(false);
                        }
                    }
            }
            finally
            {
                Memory.ReleaseComObject(form_);
            }

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form_ = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DataMtx" )
                {
                    // Acts only when the combo value really changed and the column is MeterUnit.
                    if (itemEvent.ItemChanged)
                    {
                        var colUId = itemEvent.ColUID;
                        if (colUId == "MeterUnit")
                        {
                            var items_ = form_.Items;
                            var item_ = items_.Item("DataMtx");
                            var matrix_ = item_.Specific as Matrix;
                            var dataSources = form_.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("Data");
                            try
                            {
                                // The matrix is flushed so the Data table holds the newly chosen
                                // unit; Row is one-based, hence Row - 1. The reload afterwards
                                // shows the new MtUnitName in the matrix.
                                matrix_.FlushToDataSource();
                                var meterUnit = dataTable.GetValue("MeterUnit", itemEvent.Row-1);
                                var name = GetMeterUnitName(meterUnit.ToString());
                                dataTable.SetValue("MtUnitName", itemEvent.Row-1, name);
                                matrix_.LoadFromDataSourceEx();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                                Memory.ReleaseComObject(matrix_);
                                Memory.ReleaseComObject(item_);
                                Memory.ReleaseComObject(items_);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only reported here; unlike the press handler, the bubble flag is not
                // changed.
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                Memory.ReleaseComObject(form_);               
            }                 
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EMType";
        }
        /// <summary>
        /// Queries OUOM for the UomName whose UomEntry equals the given value and returns an empty
        /// string when no row matches; the using block disposes the result set.
        /// </summary>
        private string GetMeterUnitName(string meterUnit)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "OUOM";
            queryManager.SetSimpleResultFields(new[] { "UomName" });
            queryManager.SetSimpleWhereFields(new[] { "UomEntry" });

            using (var rs = queryManager.ExecuteSimpleParameters("", meterUnit))
                return rs.RecordCount == 0 ? "" : rs.Fields.Item("UomName").Value;
        }
    }
}
