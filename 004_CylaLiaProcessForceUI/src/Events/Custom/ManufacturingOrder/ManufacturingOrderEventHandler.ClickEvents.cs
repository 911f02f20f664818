/*
 * Handles click and double-click "before" events on the manufacturing order form and decides,
 * through SetBubbleEvent(false), whether the platform's default handling still runs. A click on
 * item "1" in update mode can save the order itself through an IManufacturingOrder document loaded
 * from the form, and then refreshes the form by a delayed menu activation on a background task.
 * Other branches block clicks on a closed order ("CL") or on matrix rows whose U_editable is "N".
 * Double-clicks either prepare the attachment file dialog or open a details form for the remarks
 * box, handing it context through FormDataHolder. The checks run in sequence, so several can apply
 * to one click unless an early return stops them.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.SqlObject;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Functional;
using CylaLia.ProcessForce.API.Documents.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // msFormUid holds the UID of a linked form. While it is set, that form is brought to
            // the front and the click is cancelled. If the lookup throws, the UID is cleared so
            // the next click is not blocked.
            string UDSuid = form.DataSources.UserDataSources.Item("msFormUid").Value;
            if (itemEvent.ItemUID == "1")
            {
                // Set on every click of item "1", in any mode, before any check below can cancel
                // the click.
                updateClickAfterParentCflGuard = true;
            }
            if (!string.IsNullOrEmpty(UDSuid))
            {
                try
                {
                    var linkedForm = ConnectionHolder.Application.Forms.Item(UDSuid);
                    linkedForm.Select();
                    SetBubbleEvent(false);
                }
                catch (Exception)
                {
                    form.DataSources.UserDataSources.Item("msFormUid").Value = string.Empty;
                }
            }



            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_ADD_MODE)
            {
                SaveAllDataTables(form, false);
            }

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var ds = form.DataSources;
                var dbDs = ds.DBDataSources;
                DBDataSource dbDataSource_pf_omor = dbDs.Item("@DORBEFEN_OMOR");
                try
                {

                    // Errors from reading the status or sending the keystroke are swallowed, so
                    // the save logic below still runs.
                    if (dbDataSource_pf_omor.GetValue("U_Status", 0).Trim().Equals("CL", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ConnectionHolder.Application.SendKeys("{TAB}");
                    }
                }
                catch { }

                // The form stays frozen for the whole update path. The finally block unfreezes it
                // and releases the data source COM objects even when an update throws.
                form.Freeze(true);
                try
                {
                    bool orderUpdateHandled = false;
                    // The form says "CL", but the stored status is re-read from the database. When
                    // they differ, the order is being closed by this save. Example: the form shows
                    // "CL" and the table holds any other value, so this handler cancels the
                    // default save and updates the order itself. If both are "CL", nothing happens
                    // here.
                    if (dbDataSource_pf_omor.GetValue("U_Status", 0).Trim() == "CL")
                    {
                        var DocEntry = Convert.ToInt32(dbDataSource_pf_omor.GetValue("DocEntry", 0).Trim());
                        var status = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMOR", "U_Status", "DocEntry", DocEntry);
                        if (status != "CL")
                        {
                            SetBubbleEvent(false);
                            orderUpdateHandled = true;
                            var mOrder = UdoFactoryClass.CreateDocument<IManufacturingOrder>();
                            (mOrder as UIUDOBean).LoadFromForm(form, true);
                            try
                            {
                                // The update is committed in a transaction. The form switches to
                                // OK mode only after the commit. On failure the transaction is
                                // rolled back only if it is still open, the form keeps its mode,
                                // and the error is shown and registered.
                                ConnectionHolder.StartTransaction("");
                                UDOLogManager.GetLastLogEntry(mOrder as UDOBean, mOrder.DocEntry.ToString());
                                mOrder.Update();
                                ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_Commit);
                                form.Mode = BoFormMode.fm_OK_MODE;
                                RefreshFormFromMenu();
                            }
                            catch (Exception e)
                            {
                                if (ConnectionHolder.InTransaction(""))
                                {
                                    ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                                }
                                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);

                            }
                        }
                    }



                    //Manufacturing relation update

                    int docEntry = Convert.ToInt32(dbDataSource_pf_omor.GetValue("DocEntry", 0).Trim());
                    // The relations model is cached per order under a key such as "MOR42" for
                    // DocEntry 42. With no cached entry, a new empty model is used.
                    ManufacturingAdvancedRelationsModel relationModel;
                    if (FormDataHolder.GetResource($"MOR{docEntry}", "relationModel") != null)
                    {
                        relationModel = FormDataHolder.GetResource($"MOR{docEntry}", "relationModel");
                    }
                    else
                    {
                        relationModel = new ManufacturingAdvancedRelationsModel();
                    }
                    // Runs only when the closing path above did not already save. Unlike that
                    // path, this update uses no transaction and has no catch, so an exception
                    // leaves this method after the finally block unfreezes the form.
                    if (!orderUpdateHandled && relationModel.IsSomethingToBeUpdated())
                    {
                        SetBubbleEvent(false);
                        var mOrder = UdoFactoryClass.CreateDocument<IManufacturingOrder>();
                        (mOrder as UIUDOBean).LoadFromForm(form, true);
                        UDOLogManager.GetLastLogEntry(mOrder as UDOBean, mOrder.DocEntry.ToString());
                        mOrder.Update();
                        form.Mode = BoFormMode.fm_OK_MODE;
                        RefreshFormFromMenu();
                        ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(ds, dbDs, dbDataSource_pf_omor);
                    form.Freeze(false);
                }
            }

            // The header field's valid values are filled only while item "9" is enabled.
            if (itemEvent.ItemUID == "9" && form.Items.Item("9").Enabled)
            {
                FillValedValuesToHeader(form, itemEvent);
            }

            if (itemEvent.ItemUID == "Operation" && itemEvent.ColUID == "U_Status")
            {
                FillValedValuesToOperationBefore(form, itemEvent);
            }



            // The remarks column "col_f" stays clickable in every state. On a closed order every
            // other cell click is cancelled. Otherwise the row's U_editable flag decides, read
            // from the table bound to the matrix's column 1. Matrix rows are 1-based and data
            // source records 0-based, so row 3 reads record 2. Read errors are swallowed and the
            // click proceeds.
            if (ManufacturingOrderForm.matrixes_to_validate_by__status_and_editable_field.Contains(itemEvent.ItemUID))
            {
                if (itemEvent.ColUID == "col_f") //remarks column
                    return;
                var dbDataSource_pf_omor = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                var matrix = form.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                if (dbDataSource_pf_omor.GetValue("U_Status", 0).Trim() == "CL")
                {
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        if (itemEvent.Row >= 1)
                        {
                            string UDS = matrix.Columns.Item(1).DataBind.TableName;
                            if (form.DataSources.DBDataSources.Item(UDS).GetValue("U_editable", (itemEvent.Row - 1)) == "N")
                            {

                                SetBubbleEvent(false);

                            }

                        }

                    }
                    catch { }
                }


            }


            // The whole order is loaded from the form to inspect the clicked line. A line already
            // marked as a sub-recipe item returns at once; the finally block still unfreezes the
            // form. Otherwise the click is cancelled whenever ItemUtils.IsNotStockAndPPurchaseItem
            // returns false for the line's item code.
            if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
            {
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    var mOrder = UdoFactoryClass.CreateDocument<IManufacturingOrder>();
                    (mOrder as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    mOrder.Items.SetCurrentLine(itemEvent.Row - 1);
                    if (mOrder.Items.U_SubRecepitItem == YesNoType.Yes)
                    {
                        return;
                    }

                    if (!ItemUtils.IsNotStockAndPPurchaseItem("", mOrder.Items.U_ItemCode))
                    {
                        SetBubbleEvent(false);
                    }
                }

                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }



            }

        }

        /// <summary>
        /// Runs on a background task that the caller does not wait for. The 100 ms sleep gives the
        /// current event handler time to return before a TAB is sent and menu "1304" is activated.
        /// Failures only appear in the status bar.
        /// </summary>
        private static void RefreshFormFromMenu()
        {
            var t = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(100);
                    ConnectionHolder.Application.SendKeys("{TAB}");
                    ConnectionHolder.Application.Menus.Item("1304").Activate();
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
            });

            t.Start();
        }

        /// <summary>
        /// Neither attachment branch cancels the double-click. Only the remarks box branch does.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Attchmts")
            {
                if (itemEvent.ColUID == "fpathCol")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {

                        form.Freeze(true);
                        var mOrder = UdoFactoryClass.CreateDocument<IManufacturingOrder>(string.Empty);
                        (mOrder as UIUDOBean).LoadFromForm(form);
                        mOrder.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // A row that already has a full path is written back to the form
                        // unchanged, and the method returns without flagging the file dialog. An
                        // empty row sets ManufacturingOrderForm.IsFileDialogDisplayed.
                        if (!string.IsNullOrEmpty(mOrder.Attachments.U_FullPath))
                        { //Editing existing Row
                            (mOrder as UIUDOBean).LoadToForm(form);
                            return;
                        }
                        ManufacturingOrderForm.IsFileDialogDisplayed = true;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            else if (itemEvent.ItemUID == "remBox")
            {
                // Opens the "DORBEFEN_Details" form and stores the parent form, item, row and
                // column under its UID, then copies the remarks text into its RemUDS source. The
                // default double-click is cancelled even when no form UID came back.
                var remValue = (itemEvent.CurrentForm.Items.Item("remBox").Specific as EditText).Value;
                var formUID = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm().UniqueID;
                if (!string.IsNullOrEmpty(formUID))
                {
                    Core.UI.Tools.FormDataHolder.SetResource(formUID, "parentForm", itemEvent.FormUID);
                    Core.UI.Tools.FormDataHolder.SetResource(formUID, "itemUID", itemEvent.ItemUID);
                    Core.UI.Tools.FormDataHolder.SetResource(formUID, "row", itemEvent.Row);
                    Core.UI.Tools.FormDataHolder.SetResource(formUID, "columnUID", itemEvent.ColUID);
                    Core.Connection.ConnectionHolder.Application.Forms.Item(formUID).DataSources.UserDataSources.Item("RemUDS").Value = remValue;
                }
                SetBubbleEvent(false);
                return;

            }

        }

    }
}
