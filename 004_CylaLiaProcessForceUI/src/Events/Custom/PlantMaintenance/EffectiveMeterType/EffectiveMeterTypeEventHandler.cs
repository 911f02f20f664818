/*
 * Handles events for forms of type "DORBEFEN_EMType", which edit meter unit rows in the "DataMtx"
 * matrix backed by the "Data" data table. Pressing item "1" in update mode first deletes the rows
 * collected as removed, then saves the rows on the form, then reloads the matrix from the database
 * and appends an empty row. Any message returned by a delete or save cancels the press. Choosing a
 * value in the MeterUnit column looks up its name in OUOM and writes it into MtUnitName. Every COM
 * object taken from the form is released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.EffectiveMeterType;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_EMType")]
    class EffectiveMeterTypeEventHandler : ApplicationItemEvent
    {
        public EffectiveMeterTypeEventHandler()
        {            
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm; 
                try
                {
                    // Only item "1" in update mode is handled; presses in any other form mode pass
                    // through unchanged.
                    if (itemEvent.ItemUID == "1" && form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        // The form stays frozen while rows are deleted, saved and reloaded; the
                        // finally below unfreezes it on every path, including the early returns
                        // and exceptions.
                        form.Freeze(true);
                        try
                        {
                            string response = "";
                            List<EffectiveMeterTypeEntry> removedData = EffectiveMeterTypeManager.GetDeletedFormData(form);
                            // Deletion runs before saving. If DeleteData returns a non-empty
                            // message, nothing is saved and SetBubbleEvent(false) cancels the
                            // press.
                            if (removedData.Count > 0)
                            {
                                response = EffectiveMeterTypeManager.DeleteData(removedData);
                                if (!string.IsNullOrEmpty(response))
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(response, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                    return;
                                }
                                // The deleted-row list is cleared only after DeleteData returned
                                // no message.
                                EffectiveMeterTypeManager.ClearDeletedData(form);
                            }
                            List<EffectiveMeterTypeEntry> data = EffectiveMeterTypeManager.GetFormData(form);
                            // When the form yields no rows, no save, reload or empty row follows.
                            if (data.Count > 0)
                            {
                                response = EffectiveMeterTypeManager.SaveData(data);
                                if (!string.IsNullOrEmpty(response))
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(response, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                    return;
                                }
                                // After a successful save the matrix is rebuilt from the database
                                // rather than from the form, and AddEmptyRow then appends a blank
                                // line.
                                List<EffectiveMeterTypeEntry> refreshedData = EffectiveMeterTypeManager.GetDatabaseData();
                                EffectiveMeterTypeManager.LoadData(form, refreshedData);
                                EffectiveMeterTypeManager.AddEmptyRow(form);
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception is shown on the status bar and also cancels the press.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);                            
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }

                }
                finally
                {
                    // The form is released in the outer finally, whichever branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Reacts only to a changed value in the MeterUnit column of DataMtx.
                    if (itemEvent.ItemUID == "DataMtx" && itemEvent.ItemChanged && itemEvent.ColUID == "MeterUnit")
                    {
                        SAPbouiCOM.Items items = form.Items;
                        SAPbouiCOM.Item adapterItem = items.Item("DataMtx");
                        SAPbouiCOM.Matrix adapterMatrix = adapterItem.Specific as SAPbouiCOM.Matrix;
                        SAPbouiCOM.DataSource dataSources = form.DataSources;
                        SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                        SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
                        try
                        {
                            // Flushing first copies the new selection into the data table; without
                            // it GetValue would read the previous value. Matrix rows start at 1
                            // and data table rows at 0, so matrix row 3 maps to data table row 2.
                            adapterMatrix.FlushToDataSource();
                            string meterUnit = dataTable.GetValue("MeterUnit", (itemEvent.Row - 1)).ToString();
                            string name = GetMeterUnitName(meterUnit);
                            dataTable.SetValue("MtUnitName", (itemEvent.Row - 1), name);
                            // Reloads the matrix from the data table so the new MtUnitName shows.
                            adapterMatrix.LoadFromDataSourceEx(false);
                        }
                        finally
                        {
                            // Objects are released in the reverse of the order they were taken.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(adapterMatrix);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(adapterItem);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are only reported; being an after event, nothing is cancelled.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Claims an event only when the form's FormTypeEx matches the same type string
                // given in the attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_EMType";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads UomName from OUOM where UomEntry equals meterUnit, passed as a string parameter.
        /// Returns an empty string when no record matches; the recordset is disposed by the using
        /// block.
        /// </summary>
        private string GetMeterUnitName(string meterUnit)
        {
            QueryManager qManager = new QueryManager();
            qManager.SimpleTableName = "OUOM";
            qManager.SetSimpleResultFields("UomName");
            qManager.SetSimpleWhereFields("UomEntry");
            using (CTRecordset rs = qManager.ExecuteSimpleParameters("", meterUnit))
            {
                if (rs.RecordCount == 0)
                    return "";
                return rs.Fields.Item("UomName").Value;
            }
        }
    }
}
