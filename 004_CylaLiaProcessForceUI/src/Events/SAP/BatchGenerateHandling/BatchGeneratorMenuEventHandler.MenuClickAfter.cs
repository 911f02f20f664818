/*
 * Handles the after-click of two context menu entries that generate batches or serial numbers for
 * the rows of a document form. Each path builds a list of lines from the current form and moves
 * focus to the matrix row of the first listed line. It then opens the batch or serial form,
 * freezes it and passes the list to StartClickingBatch or StartClickingSerial. The shared flag
 * OpenungAuto is true for the whole run and is reset in a finally block, even when opening or
 * clicking throws. SetSerialLines adds the first generated serial to a draft through the DI API
 * and clones its XML row for the rest. It then loads the XML back from a temp file and updates the
 * draft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.BackgroundTask;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Generators.SerialNumberGenerator;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.MachineTimes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.BatchStructureLibrary;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.Recalculation;
using CylaLia.ProcessForce.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Attributes;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using System.Xml.Linq;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Looks up the form's entry in FormInformation by TypeEx: Item2 names the matrix and Item5
        /// the column whose cell gets focus. Item6 decides how the batch form is opened, and the
        /// resulting active form is returned only when it is of type 41.
        /// </summary>
        private Form OpenBatchForm(Form frm, int firstBatNum)
        {
            ((Matrix)frm.Items.Item(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item2).Specific).SetCellFocus(firstBatNum, BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item5);

            // With no menu UID in Item6, Ctrl+Tab opens the linked form; otherwise Tab leaves the
            // cell and the menu item is activated.
            if (string.IsNullOrEmpty(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item6))
            {
                ConnectionHolder.Application.SendKeys("^{TAB}");
            }
            else
            {
                ConnectionHolder.Application.SendKeys("{TAB}");
                ConnectionHolder.Application.ActivateMenuItem(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item6);
            }

            Form ret = ConnectionHolder.Application.Forms.ActiveForm;

            // A type 42 form is an intermediate step: its UniqueID is stored on
            // BachSelectorEventHandler.ParentFormUID2 before button 11 is clicked. A type 41 form
            // left in batchesFormAuto is then returned, and the field is cleared so a later call
            // cannot return it again.
            if (ret.TypeEx == "42")
            {
                SAPbouiCOM.Item btn = ret.Items.Item("11");
                BatchSelector.BachSelectorEventHandler.ParentFormUID2 = ret.UniqueID;
                btn.Click();
                if (batchesFormAuto != null && batchesFormAuto.TypeEx == "41")
                {
                    Form retAuto = batchesFormAuto;
                    batchesFormAuto = null;
                    return retAuto;

                }
            }

            // Any other form type yields null, and the caller then skips the clicking step.
            return ret.TypeEx == "41" ? ret : null;
        }

        /// <summary>
        /// Uses the same cell focus as OpenBatchForm but always sends Ctrl+Tab, and returns the
        /// active form without checking its type.
        /// </summary>
        private Form OpenSerialForm(Form frm, int firstBatNum)
        {
            ((Matrix)frm.Items.Item(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item2).Specific).SetCellFocus(firstBatNum, BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item5);

            ConnectionHolder.Application.SendKeys("^{TAB}");

            return ConnectionHolder.Application.Forms.ActiveForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DORBEFEN_GenerateBatches")
            {
                var frm = menuEvent.CurrentForm;

                var lst = GeneateDocumentBatchInformation(frm);

                if (lst.Count > 0)
                {
                    try
                    {
                        OpenungAuto = true;

                        // DocLine is offset by one to give the matrix row, so a line with DocLine
                        // 0 focuses row 1.
                        Form batchFrm = OpenBatchForm(frm, lst.First().DocLine + 1);
                        if (batchFrm != null)
                        {
                            // The form stays frozen while rows are filled, and the inner finally
                            // unfreezes it even if StartClickingBatch throws.
                            batchFrm.Freeze(true);
                            try
                            {
                                StartClickingBatch(lst, batchFrm, frm.Type);
                            }
                            finally
                            {
                                batchFrm.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        // Cleared here so the flag never stays set after a failed open or click.
                        OpenungAuto = false;
                    }
                }
            }

            else if (menuEvent.MenuUID == "DORBEFEN_GenerateSerials")
            {
                var frm = menuEvent.CurrentForm;

                var lst = GeneateDocumentSerialInformation(frm);

                if (lst.Count > 0)
                {
                    try
                    {
                        OpenungAuto = true;

                        // A non-null form here may be of any type, because OpenSerialForm returns
                        // whatever is active.
                        Form batchFrm = OpenSerialForm(frm, lst.First().DocLine + 1);
                        if (batchFrm != null)
                        {
                            batchFrm.Freeze(true);
                            try
                            {
                                StartClickingSerial(lst, batchFrm);
                            }
                            finally
                            {
                                batchFrm.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        OpenungAuto = false;
                    }
                }
            }
        }
        /// <summary>
        /// Each tuple holds item code, document quantity and quantity that already has serials.
        /// Only items with a positive gap get new serials, for example 10 and 4 give 6.
        /// </summary>
        private void SetSerialLines(List<Tuple<string, double, double>> itemsWithQties, List<BatchGenerateItem> lst, SAPbobsCOM.Documents draftDoc)
        {
            ProgressBarManager progressbar = null;
            string tempFilePath = GetFilePath();
            try
            {
                foreach (var item in itemsWithQties)
                {
                    double numInBuy;
                    string selItemCode = item.Item1;
                    double DoQty = item.Item2;
                    double DoSerialQty = item.Item3;
                    XDocument doc = null;

                    if (DoQty - DoSerialQty > 0)
                    {
                        // A line matches when its Quantity times the purchase box quantity equals
                        // the document quantity, for example 2 boxes of 6 for 12. Only the first
                        // match is used, and items without one are skipped.
                        numInBuy = ItemUtils.GetPurchaseBoxQty(string.Empty, selItemCode);

                        var fItem = lst.FirstOrDefault(p => p.ItemCode == selItemCode && (p.Quantity * numInBuy) == DoQty);
                        if (fItem != null)
                        {
                            int count = 0;
                            int autoSercount = 0;
                            int sscc = 0;
                            // The gap is cast to int for the count requested, and the out counters
                            // record how far each number counter advanced so a failure can undo
                            // it.
                            var serials = SerialNumberGenerator.GenerateSerials(string.Empty, selItemCode, fItem.Classification, (int)(DoQty - DoSerialQty), out count, out autoSercount, out sscc, "", "");

                            // A new progress bar is created for each item, sized to the number of
                            // generated serials.
                            progressbar = new ProgressBarManager(ConnectionHolder.Application, string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GeneratingSerials"), 0, serials.Count), serials.Count);
                            XElement firstSerial = null;
                            List<XElement> lst1 = null;
                            for (int i = 0; i < DoQty - DoSerialQty; i++)
                            {
                                try
                                {
                                    // The first serial goes through the DI API so the XML gains a
                                    // real SRNT row. The first row of the last SRNT element is
                                    // then kept as the template for the remaining serials.
                                    if (i == 0)
                                    {
                                        draftDoc.Lines.SerialNumbers.ManufacturerSerialNumber = serials[i].ManufacturingSerialNumber;
                                        draftDoc.Lines.SerialNumbers.InternalSerialNumber = serials[i].SerialNumber;
                                        draftDoc.Lines.SerialNumbers.BatchID = serials[i].LotNumber;
                                        draftDoc.Lines.SerialNumbers.Add();
                                        doc = XDocument.Parse(draftDoc.GetAsXML());
                                        lst1 = doc.Descendants("SRNT").Select(node => node).ToList();
                                        if (lst1 != null && lst1.Count > 0)
                                        {
                                            var rowLst = lst1[lst1.Count - 1].Descendants("row").Select(node => node).ToList();
                                            if (rowLst != null && rowLst.Count > 0)
                                            {
                                                firstSerial = new XElement(rowLst[0]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Each further serial clones the previous row, increments
                                        // SysNumber by one (1, 2, 3 …) and replaces its numbers.
                                        // The clone is appended to the first SRNT element.
                                        if (firstSerial != null && lst1 != null)
                                        {
                                            XElement lastSerial = new XElement(firstSerial);
                                            lastSerial.Element("SysNumber").Value = (int.Parse(firstSerial.Element("SysNumber").Value) + 1).ToString();
                                            lastSerial.Element("MnfSerial").Value = serials[i].ManufacturingSerialNumber;
                                            lastSerial.Element("DistNumber").Value = serials[i].SerialNumber;
                                            lastSerial.Element("LotNumber").Value = serials[i].LotNumber;
                                            lst1[0].Add(lastSerial);
                                            firstSerial = lastSerial;
                                        }
                                    }
                                }
                                catch
                                {
                                    // When a step fails, each counter is reduced by its count
                                    // minus the index reached; with count 6 and a failure at i
                                    // equal to 2 it rolls back 4. The exception is then rethrown.
                                    if (count > 0 || autoSercount > 0 || sscc > 0)
                                    {
                                        SerialNumberGenerator.RollbackSerialCounters(string.Empty, selItemCode, count - i, autoSercount - i, sscc - i);
                                    }

                                    throw;
                                }
                            }

                            // Removes child elements of every row whose nil attribute is true
                            // before the XML is written back.
                            foreach (var row in doc.Descendants("row"))
                            {
                                row.Elements()
                                   .Where(x => x.HasAttributes && (bool)x.Attribute("nil"))
                                   .Remove();
                            }
                            // The edited XML is loaded into the draft through a temp file, and the
                            // last error description is read when Update returns a nonzero code.
                            File.WriteAllText(tempFilePath, doc.ToString());
                            draftDoc.Browser.ReadXml(tempFilePath, 0);
                            if (draftDoc.Update() != 0)
                            {
                                ConnectionHolder.Company.GetLastErrorDescription();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Stops and disposes the progress bar held by the variable, and deletes the temp
                // file whether or not processing succeeded.
                if (progressbar != null)
                {
                    progressbar.Stop();
                    progressbar.Dispose();
                }
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Builds a path in the roaming application data folder named Serial_ plus a timestamp down
        /// to milliseconds (yyyyMMddHHmmssfff).
        /// </summary>
        private string GetFilePath()
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string dateNow = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            return String.Format("{0}\\Serial_{1}.xml", directory, dateNow);
        }
    }
}
