/*
 * Handles a popup form whose user data source ParentUID names the parent form it was opened from.
 * Its confirm item walks the parent's matrix 43 row by row, and for each row still short of its
 * requested quantity it generates the missing serials and writes them into the parent's matrix 3.
 * Closing the popup clears the parent's ChildUID link. Item data for generation is read from
 * FormDataHolder under the key "DataSer".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters.DoubleConverter;
using CylaLia.ProcessForce.API.Generators.SerialNumberGenerator;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.GenerateBatches
{
    [EnableEvent("DORBEFEN_GenSer")]
    internal class GenerateSerialsEventHanlder : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string ParentUID = null;

            // Any failure while reading ParentUID or looking up the parent form is swallowed, so
            // closing the popup is never interrupted.
            try
            {
                ParentUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
                ConnectionHolder.Application.Forms.Item(ParentUID).DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Item 28 closes the popup without generating anything.
            if (itemEvent.ItemUID == "28")
            {
                itemEvent.CurrentForm.Close();
            }
            if (itemEvent.ItemUID == "18")
            {
                BatchGenerateItem ParentItem = FormDataHolder.GetResource(FormUID, "DataSer");
                Form FormRel = ConnectionHolder.Application.Forms.Item(itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value);
                Matrix Matrix = (Matrix)FormRel.Items.Item("43").Specific;
                DBDataSource dataSource = FormRel.DataSources.DBDataSources.Item("SBDR");
                Item buttonCancel = FormRel.Items.Item("1");
                Matrix Matrix1 = (Matrix)FormRel.Items.Item("3").Specific;
                for (int i = 0; i < Matrix.RowCount; i++)
                {
                    // Clicks row i + 1 because matrix rows are 1-based while data source offsets
                    // are 0-based, selecting that row before its serials are written into matrix
                    // 3.
                    Matrix.Columns.Item("0").Cells.Item(i + 1).Click();
                    string ItemCode = dataSource.GetValue("ItemCode", i).Trim();
                    double Requested = Converter.Convert(dataSource.GetValue("DocQuan", i).Trim());
                    double Floor = Converter.Convert(dataSource.GetValue("TotalCreat", i).Trim());
                    // For example, DocQuan 5 and TotalCreat 2 give 3 serials and 3 filled rows;
                    // rows already fully created are skipped.
                    if (Requested - Floor > 0)
                    {

                        FormRel.Freeze(true);
                        int success = 0, repeated = 0, fail = 0;
                        // The list is indexed up to the requested count minus one, so it must hold
                        // at least that many entries; the out counts are not used.
                        List<SerialInformation> items = SerialNumberGenerator.GenerateSerials(string.Empty, ParentItem.ItemCode, ParentItem.Classification, (int) (Requested - Floor), out success, out repeated, out fail, "","");
                        for (int k = 0; k < (int) (Requested - Floor); k++)
                        {
                            string ManufacturerSerialNumber = items[k].SerialNumber;
                            // Each serial goes into the current last row of matrix 3.
                            int count = Matrix1.RowCount;
                            ((EditText)Matrix1.GetCellSpecific("1", count)).Value = items[k].ManufacturingSerialNumber;
                            ((EditText)Matrix1.GetCellSpecific("54", count)).Value = ManufacturerSerialNumber;
                            ((EditText)Matrix1.GetCellSpecific("53", count)).Value = items[k].LotNumber;
                        }
                        // Clicks the parent's item 1 once the row's serials are filled, then
                        // unfreezes the form.
                        buttonCancel.Click();
                        FormRel.Freeze(false);
                    }
                }
                // Closing here also runs OnFormCloseAfter, which clears the parent's ChildUID.
                itemEvent.CurrentForm.Close();
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_GenSer reach this handler.
            return "DORBEFEN_GenSer" == itemEvent.FormTypeEx;
        }
    }
}
