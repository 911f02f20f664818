/*
 * Writes the manufacturing orders of a Gantt scheduling package back as documents. Existing orders
 * and their bills of materials are first read in bulk. Each order is then taken from that bulk
 * set, or read again by key, and passed with its not-yet-created normalization rows to
 * FillManufacturingOrderFromGantData. A failure on one order is reported, and the loop moves on to
 * the next order. Calendars are updated once after all orders, and the progress bar is disposed on
 * every path.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.WebBrowser;
using CylaLia.ProcessForce.API.Accounting.CostAccount;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Log;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Item;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.License;
using CylaLia.ProcessForce.API.Security;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.FormsHolder;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Database;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Exceptions;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.VirtualTasks.RoutingStageTasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Scheduling.Exceptions.Scheduling;
using CylaLia.ProcessForce.Gantt.NEW.Data.Scheduling.Exceptions.StockExceptions;
using CylaLia.ProcessForce.Gantt.NEW.Form;
using CylaLia.ProcessForce.Gantt.NEW.Utilities;
using CylaLia.ProcessForce.UI.Events.Utils;
using Newtonsoft.Json;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        #region Save mos
        private void HighSpeedSaveManufacturingOrders(SchedulingDataPackage package, string FormUID)
        {
            // The bar's maximum is the order count plus one, leaving one step beyond the per-order
            // work.
            ProgressBarManager progressBar =
                new ProgressBarManager(ConnectionHolder.Application, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SavigMorDataGant"), package.ManufacturingOrders.Count + 1);
            try
            {
                // One bulk read keyed by DocEntry replaces a separate read for each order; the
                // same list is searched inside the loop.
                var existingMos =
                    BulkUdoConverter.GetBulkObjects<int, IManufacturingOrder>("",
                        ObjectTypes.MO, package.ManufacturingOrders.Select(p => p.DocEntry));
                // Distinct keeps a BOM shared by several orders from being requested more than
                // once, and the whole set is passed to every fill call.
                var existingBoms =
                    BulkUdoConverter.GetBulkObjects<string, IBillOfMaterial>("",
                        ObjectTypes.BillOfMaterials, package.ManufacturingOrders.Select(p => p.BomCode).Distinct());
                // Rows already marked Created are dropped once here, so no order's filter can
                // return them.
                var normalizationData = package.NormalizationData.Where(p => !p.Created).ToList();
                foreach (var item in package.ManufacturingOrders)
                {
                    // A new dictionary is made for each order, so nothing in it carries over from
                    // one order to the next.
                    Dictionary<string, int> moss = new Dictionary<string, int>();
                    int counter = 0;
                    //find norm data of given mo
                    var moNormalizaitonData = normalizationData.Where(p => p.BaseEntry == item.DocEntry).ToList();
                    try
                    {
                        IManufacturingOrder mo = null;
                        string key = item.DocEntry.ToString();
                        mo = existingMos.FirstOrDefault(p => p.DocEntry == item.DocEntry);
                        // An order missing from the bulk result is read on its own by DocEntry.
                        if (mo == null)
                        {
                            mo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MO) as IManufacturingOrder;
                            mo.GetByKey(key);
                        }
                        else
                        {
                            // If the log manager reports the bulk-loaded copy as overwritten, it
                            // is set aside and a fresh copy is read by key.
                            if (ProcessForce.API.Core.Functional.UDOLogManager.IsOverwrited(mo as UDOBean))
                            {
                                mo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MO) as IManufacturingOrder;
                                mo.GetByKey(key);
                            }


                        }
                        counter = FillManufacturingOrderFromGantData(item,moss,moNormalizaitonData,mo,existingBoms);
                    }
                    catch (Exception ex)
                    {
                        // The second argument asks for the error to be displayed as well as
                        // registered; the loop then goes on to the next order.
                        ExceptionHandler.RegisterErrorAndDisplay(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORSAVINGERROR", counter,item.ItemCode, ex.Message),true,ex);
                    }
                }
                // Runs once for the whole package and only after the loop has finished.
                UpdateCalendars(package);
                progressBar.Stop();
                ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GanttMorSaved"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            finally
            {
                // Stop is reached only on success, but Dispose runs even when saving throws.
                progressBar?.Dispose();
            }

        }

        #endregion

    }

}
