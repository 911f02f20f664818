/*
 * Handles the click-before event on the manufacturing order form and can cancel the click through
 * SetBubbleEvent(false). It first brings forward an open child form whose UID is held in the
 * "msFormUid" user data source. Clicks on item "1" then either save data tables in add mode or, in
 * update mode, write the order directly from the form. Later checks block edits in listed matrices
 * by order status and row flag, and block edits in the sub-item column. When the order was written
 * here, RefreshFormFromMenu runs afterwards on a background task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core.Functional;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.FormationServices.Base;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.DocumentApps;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Several independent checks run in sequence. Cancelling the event in one check does not
        /// stop the later checks from running.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var msFormUid = form.DataSources.UserDataSources.Item("msFormUid").Value;
            if(itemEvent.ItemUID == "1")
            {
                // The guard is set on every click of item "1", whatever the form mode and even if
                // a later check cancels the click.
                updateClickAfterParentCflGuard = true;
            }
            // If the stored child form still exists, it is selected and the click is cancelled. If
            // Forms.Item throws, the stale UID is cleared so that later clicks are not blocked.
            if (!string.IsNullOrEmpty(msFormUid))
            {
                try
                {
                    var childForm = ConnectionHolder.Application.Forms.Item(msFormUid);
                    childForm.Select();
                    this.SetBubbleEvent(false);
                }
                catch (Exception)
                {
                    form.DataSources.UserDataSources.Item("msFormUid").Value = string.Empty;
                }
            }
            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_ADD_MODE)
            {
                // In add mode the data tables are saved with false before the add continues.
                SaveAllDataTables(form, false);
            }
            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var dataSources = form.DataSources;
                var dbs = dataSources.DBDataSources;
                var dbTraveler = dbs.Item("@DORBEFEN_OMOR");

                try
                {
                    // This comparison ignores case. Any error while reading the status or sending
                    // the key is swallowed.
                    if (dbTraveler.GetValue("U_Status", 0).Trim().Equals("CL", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ConnectionHolder.Application.SendKeys("{TAB}");
                    }
                }
                catch
                {
                }

                // The finally block below unfreezes the form on every path, including exceptions.
                form.Freeze(true);

                // This flag is set only when this handler writes the order itself. The finally
                // block then schedules the menu refresh.
                bool callRefresh = false;


                try
                {
                    if (dbTraveler.GetValue("U_Status", 0).Trim() == "CL")
                    {
                        int docEntry = Convert.ToInt32(dbTraveler.GetValue("DocEntry", 0).Trim());
                        // The order is updated directly when the form shows status "CL" but the
                        // stored status differs. In that case the standard update is cancelled,
                        // and the order is loaded from the form and updated inside a transaction.
                        var result = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMOR", "U_Status", "DocEntry", docEntry);
                        if (result != "CL")//if document does not exists in database, or is not closed
                        {
                            this.SetBubbleEvent(false);
                            var traveler = UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                            (traveler as UIUDOBean).LoadFromForm(form, true);

                            try
                            {
                                ConnectionHolder.StartTransaction();

                                UDOLogManager.GetLastLogEntry(traveler as UDOBean, traveler.DocEntry.ToString());
                                traveler.Update();

                                ConnectionHolder.EndTransaction();


                                form.Mode = BoFormMode.fm_OK_MODE;
                                callRefresh = true;
                            }
                            catch (Exception ex)
                            {
                                // Rollback is attempted only while a transaction is open. On
                                // failure the form mode is unchanged and callRefresh stays false,
                                // so no refresh runs.
                                if (ConnectionHolder.InTransaction())
                                {
                                    ConnectionHolder.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                                }
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }


                        }
                    }

                    // The relations model is cached in FormDataHolder under "MOR" plus the
                    // DocEntry, so DocEntry 42 gives the key "MOR42" with the resource
                    // "relationModel". A new model is used when nothing is cached.
                    int id = Convert.ToInt32(dbTraveler.GetValue("DocEntry", 0).Trim());
                    ManufacturingAdvancedRelationsModel relationsModel;
                    if (FormDataHolder.GetResource("MOR" + id.ToString(), "relationModel") != null)
                    {
                        relationsModel = (ManufacturingAdvancedRelationsModel)FormDataHolder.GetResource("MOR" + id.ToString(), "relationModel");

                    }
                    else
                    {
                        relationsModel = new ManufacturingAdvancedRelationsModel();
                    }
                    // This update runs without a transaction and can run in the same click after
                    // the "CL" update above. A success message is shown only on this path.
                    if (relationsModel.IsSomethingToBeUpdated())
                    {
                        this.SetBubbleEvent(false);
                        var traveler = UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                        (traveler as UIUDOBean).LoadFromForm(form, true);

                        UDOLogManager.GetLastLogEntry(traveler as UDOBean, traveler.DocEntry.ToString());
                        traveler.Update();


                        form.Mode = BoFormMode.fm_OK_MODE;
                        callRefresh = true;

                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    }

                }
                finally
                {
                    if (callRefresh)
                    {
                        RefreshFormFromMenu();
                    }
                    // The data source COM objects are released here, after the refresh has been
                    // scheduled.
                    Memory.ReleaseComObject(dataSources, dbs, dbTraveler);
                    form.Freeze(false);
                }


            }

            // Header valid values are filled only while item "9" is enabled.
            if (itemEvent.ItemUID == "9" && form.Items.Item("9").Enabled)
            {
                FillValedValuesToHeader(form, itemEvent);
            }

            if (itemEvent.ItemUID == "Operation" && itemEvent.ColUID == "U_Status")
            {
                FillValedValuesToOperationBefore(form, itemEvent);
            }

            // Column "col_f" is never blocked. Any other click in a listed matrix is cancelled
            // when the order status is "CL".
            if (ManufacturingOrderForm.matrixes_to_validate_by__status_and_editable_field.Contains(itemEvent.ItemUID))
            {
                if (itemEvent.ColUID == "col_f")
                {
                    return;
                }
                var dbMOR = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                if (dbMOR.GetValue("U_Status", 0).Trim() == "CL")
                {
                    this.SetBubbleEvent(false);
                }
                else
                {

                    try
                    {
                        // Matrix rows start at 1 and data source offsets start at 0, so a click on
                        // row 3 reads U_editable at offset 2. The table name comes from the
                        // binding of column 1. If an error occurs, the click is allowed.
                        if (itemEvent.Row >= 1)
                        {
                            var dbName = matrix.Columns.Item(1).DataBind.TableName;
                            var editableInRow = form.DataSources.DBDataSources.Item(dbName).GetValue("U_editable", itemEvent.Row - 1);
                            if (editableInRow == "N")
                            {
                                this.SetBubbleEvent(false);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

            }

            // The order is loaded from the form, and the clicked row becomes the current Items
            // line.
            if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    var traveler = UdoFactoryClass.CreateDocument(ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

                    (traveler as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (traveler.Items as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);

                    // A line already marked as a sub-receipt item is left editable. The return
                    // still runs the finally block, which unfreezes the form.
                    if (traveler.Items.U_SubRecepitItem == API.Enumerators.YesNoType.eYes)
                    {
                        return;
                    }

                    // For other lines, the click is cancelled unless IsNotStockAndPPurchaseItem
                    // returns true for the item code.
                    if (!ItemUtils.IsNotStockAndPPurchaseItem(traveler.Items.U_ItemCode))
                    {
                        this.SetBubbleEvent(false);
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

            }
        }


        /// <summary>
        /// The work runs on a separate task, so the click handler returns before the menu is
        /// activated.
        /// </summary>
        private static void RefreshFormFromMenu()
        {
            var myTask = new Task(() =>
            {
                try
                {
                    ConnectionHolder.Application.SendKeys("{TAB}");
                    // Each attempt waits 100 ms before activating menu "1304", so ten attempts
                    // wait about one second in total. The check i == 9 must match tries; otherwise
                    // the last failure is never rethrown.
                    int tries = 10;
                    for (int i = 0; i < tries; i++)
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(100);
                            ConnectionHolder.Application.Menus.Item("1304").Activate();
                            break;
                        }
                        catch
                        {
                            if (i == 9)
                            {
                                throw;
                            }
                        }

                    }
                }
                catch (Exception)
                {
                    // This is reached when the TAB key fails or all ten attempts fail. A
                    // translated error is shown instead of throwing from the task.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CannotRefreshForm"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
            });

            myTask.Start();
        }
    }
}
