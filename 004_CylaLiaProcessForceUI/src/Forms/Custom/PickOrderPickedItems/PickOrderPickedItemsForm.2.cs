/*
 * Shows the items picked for a pick order in a matrix. The caller sets three static fields before
 * the form opens. InitializeForm reads the pick order document from the open pick order form. It
 * collects picked-line numbers either for one required line or for every required line, sets the
 * info label, fills the "ppiData" table and binds it to the matrix. The fill and bind helpers
 * depend on the line numbers collected first. After that, a short background thread resizes the
 * form to at least its XML size.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Item;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Exceptions;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems
{
    [LoadForm("UI/Forms/Custom/PickOrderPickedItems/DORBEFEN_PickOrderPickedItemsForm.xml", new[] { "PickOrderPickedItemsForm" },
        ProcessForceRequiredLicenceType.PickOrderManagement, RequiredLicenceType.PROCESSFORCE)]
    internal class PickOrderPickedItemsForm : AbstractFormInitializer
    {
        // Static state shared by every instance. It must be set before InitializeForm runs: the
        // U_LineNum of one required line, the UID of the open pick order form, and whether to show
        // every line.
        public static int RequiredItemLineNo = 0;
        public static string PickOrderFormUid = string.Empty;
        public static bool ShowAll = false;

        public PickOrderPickedItemsForm(SAPbouiCOM.Application application)
                    : base(application)
        { }

        #region Controls

        internal class Controls
        {
            #region PickedItemsMatrix
            internal class PickedItemsMatrixColumns
            {
                public PickedItemsMatrixColumns() { }
            }
            #endregion
        }
        #endregion

        #region DataSources
        internal class DataSources
        {
            #region UserDataSources
            internal class UserDataSources { };
            #endregion

            #region DataTables
            internal class DataTables
            {
                #region PickedItemsList
                internal class PickedItemsDataTableColumns { };
                #endregion
            }
            #endregion
        }
        #endregion

        #region Form Initialization
        // Both branches load the pick order from the form named by PickOrderFormUid. With no such
        // form open, the lookup throws, and the status-bar error is shown.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                if (!ShowAll)
                {
                    SAPbouiCOM.Form pickOrderForm = ConnectionHolder.Application.Forms.Item(PickOrderFormUid);
                    IPickOrder uiUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (uiUdo as UIUDOBean).LoadFromForm(pickOrderForm);

                    // Gets the picked-line numbers linked to the single required line and this
                    // document's DocEntry.
                    List<int> pickedItemsLineNo = (uiUdo.RequiredItems as PickOrderRequiredItems).GetPickedItemsLineNumbers(RequiredItemLineNo, uiUdo.DocEntry);

                    // With nothing picked, the method warns and returns early. The thread is not
                    // started, and the finally block still unfreezes the form.
                    if (pickedItemsLineNo.Count == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickedItems_NoPickedItemsAvailableMessage"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }

                    SetInfoMessage(form, uiUdo, RequiredItemLineNo);
                    FillPickedItemsDataTable(form, uiUdo, pickedItemsLineNo);
                    BindDataTableToMatrix(form);
                }
                else
                {
                    SAPbouiCOM.Form pickOrderForm = ConnectionHolder.Application.Forms.Item(PickOrderFormUid);
                    IPickOrder uiUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (uiUdo as UIUDOBean).LoadFromForm(pickOrderForm);

                    List<int> pickedItemsLineNumbers = new List<int>();

                    // SetCurrentLine moves the cursor, so U_ItemCode and U_LineNum read from the
                    // current line. Lines with an empty item code are skipped.
                    for (int requiredItemIndex = 0; requiredItemIndex < uiUdo.RequiredItems.Count; requiredItemIndex++)
                    {
                        uiUdo.RequiredItems.SetCurrentLine(requiredItemIndex);

                        if (!string.IsNullOrEmpty(uiUdo.RequiredItems.U_ItemCode))
                        {
                            foreach (int pickedItemLineNo in (uiUdo.RequiredItems as PickOrderRequiredItems).GetPickedItemsLineNumbers(uiUdo.RequiredItems.U_LineNum, uiUdo.DocEntry))
                            {
                                pickedItemsLineNumbers.Add(pickedItemLineNo);
                            }
                        }
                    }

                    if (pickedItemsLineNumbers.Count == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickedItems_NoAllPickedItemsAvailableMessage"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }

                    SetInfoMessage(form);
                    FillPickedItemsDataTable(form, uiUdo, pickedItemsLineNumbers);
                    BindDataTableToMatrix(form);
                    // ShowAll is cleared here, after a successful fill, so the next opening
                    // defaults to the single-line view. The early return above leaves ShowAll
                    // unchanged.
                    ShowAll = false;
                }

                //Thread for better maximalization
                Thread thr = new Thread(() =>
                {
                    try
                    {
                        // The resize runs on another thread after a 10 ms pause. Any exception it
                        // raises is swallowed, so the form simply keeps its size.
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is raised to the inherited
                        // originalXmlHeight/originalXmlWidth values but never lowered. Example: at
                        // height 300 with 400 as the XML height, it becomes 400.
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                });
                thr.Start();
            }
            catch (Exception ex)
            {
                // The whole exception object is formatted, so the status bar gets its full text,
                // not just its message.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_PickedItems_FormLoadException"), ex), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            }
            finally
            {
                form.Freeze(false);
            }
        }

        // Used when showing every line: the label gets the general text with no item details.
        private void SetInfoMessage(SAPbouiCOM.Form form)
        {
            (form.Items.Item("pitInfLbl").Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_PickedItems_InformationAllMessage");
        }

        // Finds the required line whose U_LineNum equals the argument and fills the formatted
        // label with its item code and name. If no line matches, the caption is left as it was.
        private void SetInfoMessage(SAPbouiCOM.Form form, IPickOrder udo, int reqItemLineNo)
        {
            for (int pickOrderLineIndex = 0; pickOrderLineIndex < udo.RequiredItems.Count; pickOrderLineIndex++)
            {
                udo.RequiredItems.SetCurrentLine(pickOrderLineIndex);

                if (udo.RequiredItems.U_LineNum == reqItemLineNo)
                {
                    (form.Items.Item("pitInfLbl").Specific as SAPbouiCOM.StaticText).Caption = string.Format(Translation.GetTranslatedMessage("DORBEFEN_PickedItems_InformationMessage"),
                        udo.RequiredItems.U_ItemCode, udo.RequiredItems.DS_ItemName);
                    return;
                }
            }
        }

        private void FillPickedItemsDataTable(SAPbouiCOM.Form form, IPickOrder udo, List<int> pickedItems)
        {
            SAPbouiCOM.DataTable pickedItemsDataTable = form.DataSources.DataTables.Item("ppiData");
            pickedItemsDataTable.Rows.Clear();
            pickedItemsDataTable.Rows.Add(pickedItems.Count);
            int dataSourceRowIndex = 0;

            foreach (int pickedItemLineNo in pickedItems)
            {
                for (int pickOrderItemLineIndex = 0; pickOrderItemLineIndex < udo.PickedItems.Count; pickOrderItemLineIndex++)
                {
                    udo.PickedItems.SetCurrentLine(pickOrderItemLineIndex);

                    if (udo.PickedItems.U_LineNum == pickedItemLineNo)
                    {
                        pickedItemsDataTable.SetValue("itmCodCol", dataSourceRowIndex,
                            udo.PickedItems.U_ItemCode);
                        // The value -100 gives "N" and an empty code. Any other value gives "Y"
                        // and the number as text.
                        pickedItemsDataTable.SetValue("isLpCol", dataSourceRowIndex,
                            udo.PickedItems.U_LicPlateItemCode == -100 ? "N" : "Y");
                        pickedItemsDataTable.SetValue("lpItCdCol", dataSourceRowIndex,
                            udo.PickedItems.U_LicPlateItemCode == -100 ? string.Empty : udo.PickedItems.U_LicPlateItemCode.ToString());
                        pickedItemsDataTable.SetValue("qtyCol", dataSourceRowIndex,
                            udo.PickedItems.U_Quantity);
                        // These columns are cleared first, then overwritten for batch- or
                        // serial-managed lines. Lines managed by neither keep empty values.
                        pickedItemsDataTable.SetValue("mgdByCol", dataSourceRowIndex,
                            string.Empty);
                        pickedItemsDataTable.SetValue("srBtNoCol", dataSourceRowIndex,
                            string.Empty);

                        if (!string.IsNullOrEmpty(udo.PickedItems.U_BnDistNumber))
                        {
                            pickedItemsDataTable.SetValue("mgdByCol", dataSourceRowIndex,
                                Translation.GetTranslatedMessage("DORBEFEN_PickedItems_ManagedByBatches"));
                            pickedItemsDataTable.SetValue("srBtNoCol", dataSourceRowIndex,
                                udo.PickedItems.U_BnDistNumber);
                        }

                        // This runs after the batch check, so when both apply, the serial values
                        // replace the batch ones.
                        if (udo.PickedItems.U_SnSysNumber > 0)
                        {
                            pickedItemsDataTable.SetValue("mgdByCol", dataSourceRowIndex,
                                Translation.GetTranslatedMessage("DORBEFEN_PickedItems_ManagedBySerialNumbers"));
                            pickedItemsDataTable.SetValue("srBtNoCol", dataSourceRowIndex,
                                DetermineSerialNumberPropertyValue(udo.PickedItems.U_SnDistNumber,
                                    udo.PickedItems.U_SnMnfNumber, udo.PickedItems.U_SnLotNumber));
                        }

                        // The row number is 1-based and follows filled rows only, not the position
                        // in the list.
                        pickedItemsDataTable.SetValue("rowNoCol", dataSourceRowIndex,
                            (dataSourceRowIndex + 1));
                        dataSourceRowIndex++;
                        break;
                    }
                }
            }
        }

        // Returns the first non-empty value in the order distribution number, manufacturer number,
        // lot number. When all three are empty, it returns whatever the lot number holds.
        private string DetermineSerialNumberPropertyValue(string snDistNumber, string snMnfNumber, string snLotNumber)
        {
            if (!string.IsNullOrEmpty(snDistNumber))
            {
                return snDistNumber;
            }

            if (!string.IsNullOrEmpty(snMnfNumber))
            {
                return snMnfNumber;
            }

            return snLotNumber;
        }

        private void BindDataTableToMatrix(SAPbouiCOM.Form form)
        {
            // The columns must be bound to "ppiData" before LoadFromDataSource copies the table
            // rows into the matrix.
            SAPbouiCOM.Matrix pickedItemsMatrix = form.Items.Item("pitMtx").Specific as SAPbouiCOM.Matrix;
            pickedItemsMatrix.Columns.Item("rowNoCol").DataBind.Bind("ppiData", "rowNoCol");
            pickedItemsMatrix.Columns.Item("itmCodCol").DataBind.Bind("ppiData", "itmCodCol");
            pickedItemsMatrix.Columns.Item("isLpCol").DataBind.Bind("ppiData", "isLpCol");
            pickedItemsMatrix.Columns.Item("lpItCdCol").DataBind.Bind("ppiData", "lpItCdCol");
            pickedItemsMatrix.Columns.Item("qtyCol").DataBind.Bind("ppiData", "qtyCol");
            pickedItemsMatrix.Columns.Item("mgdByCol").DataBind.Bind("ppiData", "mgdByCol");
            pickedItemsMatrix.Columns.Item("srBtNoCol").DataBind.Bind("ppiData", "srBtNoCol");
            pickedItemsMatrix.LoadFromDataSource();
        }

        #endregion

        #region Utilities
        /// <summary>
        /// Function checks if the control exists on the form
        /// </summary>
        /// <param name="uniqueId">Control uniqueId</param>
        /// <returns>Returns true if the control with uniqueId exists on the form, false if control doesn't exists</returns>
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            // Walks form.Items and stops at the first item whose UniqueID equals the argument,
            // using case-sensitive equality. It returns false when none match.
            bool objectIsAlive = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((SAPbouiCOM.Item)enumerator.Current).UniqueID == uniqueId)
                {
                    objectIsAlive = true;
                    break;
                }
            }
            return objectIsAlive;
        }

        #endregion
    }
}
