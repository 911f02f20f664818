/*
 * Sales Order form logic for linking sales order lines to manufacturing orders, plus some
 * supporting UI helpers. Events are accepted only for the Sales Order form type. A configuration
 * flag can hide delivery and receive controls. A default item revision is filled into matrix rows.
 * Before a selected matrix row is written into the Sales Orders lines of each chosen manufacturing
 * order, manufacturing orders are checked for the row's item and for duplicate links. A translated
 * form is built from an XML definition, and a context menu entry is removed together with the
 * form's entry in the shared MatrixRows dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.ManufacturingRequirements;
using CylaLia.ProcessForce.API.Services;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.SAP._HelperClasses;
using CylaLia.ProcessForce.UI.Forms.SAP.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;

using SAPbobsCOM;

using SAPbouiCOM;
using ChooseFromList = SAPbouiCOM.ChooseFromList;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        #region ItemVisibility For Activity/Warehouse

        /// <summary>
        /// Acts as the filter for this handler: it returns true only when the event's FormTypeEx
        /// equals this handler's FormType, so events from other forms are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormType;
        }

        /// <summary>
        /// Method changes the visibility of items in the Sales Order form.
        /// </summary>
        /// <param name="form">Sales Order form</param>
        /// <param name="hide">Data taken from Database from Configuration Form, hide items only when user checked it in the Configuration Form.</param>
        private void HideDeliveryReceiveControls(Form form, bool hide)
        {
            // When the configuration flag is off, the method returns at once and none of the six
            // controls is touched.
            if (!hide) return;

            var itemsToHide = new List<string>(1)
            {
                "delTimeL",
                "delTimeE",
                "recDateL",
                "recDateE",
                "recTimeL",
                "recTimeE"
            };
            var items = form.Items;
            foreach (var itemUid in itemsToHide)
            {
                // Each item COM object is released in the finally block, so the reference is freed
                // even if setting Visible throws.
                var item = items.Item(itemUid);
                try
                {
                    item.Visible = false;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
            }
        }

        /// <summary>
        /// Return the value of the flag checking if Sales Order visibility should be changed.
        /// This is set in the Configuration Form.
        /// </summary>
        /// <returns>True/False</returns>
        private bool HideProcessForceControls()
        {
            // Any failure, such as a missing table or field, is caught and yields false, which
            // keeps the controls visible.
            try
            {
                var qm = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_CONFIG"
                };
                qm.SetSimpleResultFields("U_HideSlsOrdrCntrls");

                using (var ctRs = qm.ExecuteSimpleParameters(""))
                {
                    // With no configuration record, hiding is off.
                    if (ctRs.RecordCount == 0) return false;
                    string value = ctRs.Fields.Item("U_HideSlsOrdrCntrls").Value.ToString();

                    // Only an empty value or "N" counts as off; any other stored value, for
                    // example "Y", turns hiding on.
                    if (string.IsNullOrEmpty(value) || value == "N") return false;

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the default revision code for the item and passes its description out through
        /// name. On any exception both come back as empty strings, so callers write blanks rather
        /// than fail.
        /// </summary>
        private string GetDefaultRevision(string itemCode, out string name)
        {
            try
            {
                var item = ItemUtils.ItemDetails.GetDefaultRevision("", itemCode);
                name = item.Description;
                return item.Code;
            }
            catch
            {
                name = "";
                return "";
            }
        }

        #endregion ItemVisibility For Activity/Warehouse

        #region Item in the Sales Order containing

        private bool IsItemBillOfMaterials(string value, string revision, out string codeValue)
        {
            try
            {
                var qm = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_OBOM"
                };
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_ItemCode", "U_Revision");
                using (var ctRs = qm.ExecuteSimpleParameters("", new[] { value, revision }))
                {
                    if (ctRs.RecordCount == 0)
                    {
                        codeValue = "";
                        return false;
                    }
                    else
                    {
                        codeValue = ctRs.Fields.Item("Code").Value;
                        return true;
                    }
                }
            }
            catch
            {
                codeValue = "";
                return false;
            }
        }

        private string GetRevisionName(string itemCode, string revCode)
        {
            // Delegates to the item utilities and passes an empty string as the third argument.
            return ItemUtils.GetRevisionName(itemCode, revCode, "");
        }

        /// <summary>
        /// Fills the revision for one matrix row from the item code in column "1". Nothing is
        /// written when the item code is empty, when the U_Revision column is hidden, or when the
        /// row already has a revision, so a revision entered by the user is never overwritten. The
        /// name column is filled only in the same case, and only if it is visible. For example, a
        /// row with item code and an empty revision gets the default revision code and its
        /// description. COM objects are released in reverse order of acquisition.
        /// </summary>
        private void SetRevisionData(Matrix matrix, int row)
        {
            var itemCodeText = matrix.GetCellSpecific("1", row) as EditText;
            var itemCode = itemCodeText.Value;
            if (!string.IsNullOrEmpty(itemCode))
            {
                string description;
                var newIRCode = GetDefaultRevision(itemCode, out description);
                var matrixColumns = matrix.Columns;
                var revCol = matrixColumns.Item("U_Revision");
                if (revCol.Visible)
                {
                    var cells = revCol.Cells;
                    var cell = cells.Item(row);
                    var revText = cell.Specific as EditText;
                    if (string.IsNullOrEmpty(revText.Value))
                    {
                        // If the default revision lookup failed, an empty string is written here
                        // and the description is also empty.
                        revText.Value = newIRCode;
                        var revNameCol = matrixColumns.Item("U_RevisionName");
                        if (revNameCol.Visible)
                        {
                            var nameCells = revNameCol.Cells;
                            var nameCell = nameCells.Item(row);
                            var revName = nameCell.Specific as EditText;

                            revName.Value = description;

                            Core.DI.Tools.Memory.ReleaseComObject(revName);
                            Core.DI.Tools.Memory.ReleaseComObject(nameCell);
                            Core.DI.Tools.Memory.ReleaseComObject(nameCells);
                        }

                        Core.DI.Tools.Memory.ReleaseComObject(revNameCol);
                    }

                    Core.DI.Tools.Memory.ReleaseComObject(revText);
                    Core.DI.Tools.Memory.ReleaseComObject(cell);
                    Core.DI.Tools.Memory.ReleaseComObject(cells);
                }
                Core.DI.Tools.Memory.ReleaseComObject(revCol);
                Core.DI.Tools.Memory.ReleaseComObject(matrixColumns);
            }
            Core.DI.Tools.Memory.ReleaseComObject(itemCodeText);
        }

        #endregion Item in the Sales Order containing

        #region UI Logic

        /// <summary>
        /// Builds the creation parameters through the application's CreateObject and adds the list
        /// to the form. uniqueId is the key of the list in the form's ChooseFromLists collection.
        /// </summary>
        private ChooseFromList CreateChooseFromList(Form form, string uniqueId, string objectType, bool multiselectionMode)
        {
            var creationParams = Core.Connection.ConnectionHolder.Application
                                    .CreateObject
                                    (BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            creationParams.UniqueID = uniqueId;
            creationParams.ObjectType = objectType;
            creationParams.MultiSelection = multiselectionMode;
            return form.ChooseFromLists.Add(creationParams);
        }

        /// <summary>
        /// Adds an item of the given type at the given position and visibility. Caption is applied
        /// only when the item is a button and is ignored for other types. Width and height are left
        /// at their defaults.
        /// </summary>
        private SAPbouiCOM.Item CreateItem(Form form, BoFormItemTypes itemType, string uniqueId, string caption, int top, int left, bool visible)
        {
            var item = form.Items.Add(uniqueId, itemType);
            item.Top = top;
            item.Left = left;
            item.Visible = visible;
            if (itemType == BoFormItemTypes.it_BUTTON) (item.Specific as Button).Caption = caption;
            return item;
        }

        #endregion UI Logic

        #region Assigning sales orders to manufacturing orders

        /// <summary>
        /// Loads each manufacturing order in turn and scans its Sales Orders lines for one with the
        /// same sales order DocEntry, DocNo and line number. It returns the DocEntry of the first
        /// manufacturing order that matches, or an empty string if none does. The GetByKey result
        /// is not checked here.
        /// </summary>
        private string IsSalesOrderAlreadyAdded(List<string> morDocEntries, int soDocEntry, string soDocNo, int soLineNo)
        {
            foreach (var morDocEntry in morDocEntries)
            {
                var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                mor.GetByKey(morDocEntry);
                for (int salesOrderLineNumber = 0; salesOrderLineNumber < mor.SalesOrders.Count; salesOrderLineNumber++)
                {
                    mor.SalesOrders.SetCurrentLine(salesOrderLineNumber);
                    if (mor.SalesOrders.U_DocEntry == soDocEntry && mor.SalesOrders.U_DocNo == soDocNo && mor.SalesOrders.U_LineNo == soLineNo)
                        return morDocEntry;
                }
                // After a manufacturing order with no match, the line cursor is reset to the first
                // line.
                mor.SalesOrders.SetCurrentLine(0);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the line number, item code, description, quantity and warehouse of one row of
        /// matrix "38". An empty line number is treated as 0. The duplicate check runs over all the
        /// listed manufacturing orders before any of them is changed. After that, each
        /// manufacturing order is updated in turn, and processing stops at the first load or update
        /// failure. Manufacturing orders that were already updated stay updated, and the method
        /// returns false.
        /// </summary>
        private bool AssignSalesOrders(List<string> manufacturingOrderDocEntries, string salesOrderDocEntry, string salesOrderDocNo, Form form, int matrixRow)
        {
            try
            {
                var mtx = form.Items.Item("38").Specific as Matrix;
                var cellLineNo = (mtx.GetCellSpecific("110", matrixRow) as EditText).Value;
                var cellLineNum = string.IsNullOrEmpty(cellLineNo) ? 0 : Int32.Parse(cellLineNo);
                var cellItemCode = (mtx.GetCellSpecific("1", matrixRow) as EditText).Value;
                var cellItemDesc = (mtx.GetCellSpecific("3", matrixRow) as EditText).Value;
                // The quantity is parsed with invariant culture and NumberStyles.Float, so "12.5"
                // gives 12.5. A value with a comma, such as "12,5", throws a FormatException,
                // which the catch block below turns into false.
                var cellQty = Double.Parse((mtx.GetCellSpecific("11", matrixRow) as EditText).Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                var cellWhs = (mtx.GetCellSpecific("24", matrixRow) as EditText).Value;

                // Convert.ToInt32 throws on a non-numeric DocEntry. That exception is registered,
                // displayed and returned as false by the catch block.
                var isSalesOddererAlreadyAdded = IsSalesOrderAlreadyAdded(manufacturingOrderDocEntries, Convert.ToInt32(salesOrderDocEntry), salesOrderDocNo, cellLineNum);
                if (!string.IsNullOrEmpty(isSalesOddererAlreadyAdded))
                {
                    // Reports the DocEntry of the manufacturing order that already holds this
                    // sales order line and stops the event from bubbling.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedForParticularMorError", isSalesOddererAlreadyAdded);
                    SetBubbleEvent(false);
                    return false;
                }

                foreach (var manufacturingOrderDocEntry in manufacturingOrderDocEntries)
                {
                    var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    if (mor.GetByKey(manufacturingOrderDocEntry) != 0)
                        return false;
                    mor.SalesOrders.SetCurrentLine(mor.SalesOrders.Count - 1);

                    // If the last line already carries a sales order link (DocEntry > 0, LineNo >=
                    // 0 and an item code), a new line is added and the cursor moves to it.
                    // Otherwise the last line is reused, for example one whose DocEntry is still
                    // 0.
                    if (mor.SalesOrders.U_DocEntry > 0 && mor.SalesOrders.U_LineNo >= 0 && !string.IsNullOrEmpty(mor.SalesOrders.U_ItemCode))
                    {
                        mor.SalesOrders.Add();
                        mor.SalesOrders.SetCurrentLine(mor.SalesOrders.Count - 1);
                    }

                    mor.SalesOrders.U_DocEntry = Int32.Parse(salesOrderDocEntry);
                    mor.SalesOrders.U_DocNo = salesOrderDocNo;
                    mor.SalesOrders.U_LineNo = cellLineNum;
                    mor.SalesOrders.U_ItemCode = cellItemCode;
                    mor.SalesOrders.U_ItemName = cellItemDesc;
                    mor.SalesOrders.U_Quantity = cellQty;
                    mor.SalesOrders.U_WhsCode = cellWhs;

                    // Appends another line after the filled one. On the next assignment, the
                    // trailing line is reused by the check above as long as its fields are still
                    // unset.
                    mor.SalesOrders.Add();
                    // A non-zero Update result counts as failure and stops the remaining
                    // manufacturing orders from being processed.
                    if (mor.Update() != 0)
                        return false;
                }
            }
            catch (Exception exception)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks that itemCode appears in every listed manufacturing order: as the header item, or
        /// in a Coproducts, Scraps or Phantoms line. Each search stops at the first hit. One
        /// document object is reused for every DocEntry. If a document cannot be loaded, the method
        /// returns false with an empty errMorDocEntry. If the item is missing from a document, it
        /// returns false with that DocEntry, which lets callers tell the two cases apart. An empty
        /// list returns true.
        /// </summary>
        private bool Validate(List<string> docEntries, string itemCode, out string errMorDocEntry)
        {
            var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;

            foreach (var docEntry in docEntries)
            {
                var isInMainrow = false;
                var isInCoproduct = false;
                var isInScrap = false;
                var isInPhantom = false;
                if (mor.GetByKey(docEntry) != 0)
                {
                    errMorDocEntry = "";
                    return false;
                }

                if (mor is null)
                {
                    continue;
                }

                if (mor.U_ItemCode == itemCode)
                {
                    isInMainrow = true;
                }
                else
                {
                    for (int i = 0; i < mor.Coproducts.Count; i++)
                    {
                        mor.Coproducts.SetCurrentLine(i);
                        if (mor.Coproducts.U_ItemCode == itemCode)
                        {
                            isInCoproduct = true;
                            break;
                        }
                    }
                    if (!isInCoproduct)
                    {
                        for (int i = 0; i < mor.Scraps.Count; i++)
                        {
                            mor.Scraps.SetCurrentLine(i);
                            if (mor.Scraps.U_ItemCode == itemCode)
                            {
                                isInScrap = true;
                                break;
                            }
                        }
                        if (!isInScrap)
                        {
                            for (int i = 0; i < mor.Phantoms.Count; i++)
                            {
                                mor.Phantoms.SetCurrentLine(i);
                                if (mor.Phantoms.U_ItemCode == itemCode)
                                {
                                    isInPhantom = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // The first manufacturing order that lacks the item ends validation, and later
                // DocEntries are not checked.
                if (!(isInMainrow || isInCoproduct || isInScrap || isInPhantom))
                {
                    errMorDocEntry = docEntry;
                    return false;
                }
            }

            errMorDocEntry = "";
            return true;
        }

        /// <summary>
        /// Removes the "asgnMorC1" entry from menu "1280" if it exists. Any failure is rethrown
        /// wrapped in a new exception. The finally block still drops this form's entry from
        /// MatrixRows, so the stored row for the form is cleared whether or not the menu removal
        /// succeeds.
        /// </summary>
        private void DeletingMenuItem(Form form)
        {
            var sapMenu = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
            try
            {
                if (sapMenu.SubMenus.Exists("asgnMorC1")) sapMenu.SubMenus.RemoveEx("asgnMorC1");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                if (MatrixRows.ContainsKey(form.UniqueID))
                {
                    MatrixRows.Remove(form.UniqueID);
                }
            }
        }

        /// <summary>
        /// Loads the form definition XML from a path under the process's current directory and sets
        /// the form uid to formUid. It then replaces the Title attribute of seven grid columns with
        /// translated texts and passes the result to LoadBatchActions to create the form. A missing
        /// file or node raises an exception, which is registered and displayed, and in that case no
        /// form is loaded.
        /// </summary>
        private void UpdateFormByXml(string formUid)
        {
            try
            {
                var applicationPath = "Application/forms/action/form/@uid";
                var formPath = System.Environment.CurrentDirectory + @"\UI\Forms\SAP\SalesOrder\DORBEFEN_SalesOrderForm.xml";
                var rowNoColumnPath = "//GridColumn[@UniqueID='rowNoCol']";
                var docEntryColumnPath = "//GridColumn[@UniqueID='morDcECol']";
                var docNumColumnPath = "//GridColumn[@UniqueID='morDcNCol']";
                var lineNoColumnPath = "//GridColumn[@UniqueID='sOrLnNCol']";
                var lineNumColumnPath = "//GridColumn[@UniqueID='sOrLnCol']";
                var itemCodeColumnPath = "//GridColumn[@UniqueID='morItCCol']";
                var itemDescColumnPath = "//GridColumn[@UniqueID='morItDCol']";

                XmlDocument doc = new XmlDocument();
                doc.Load(formPath);
                // The XPath selects the uid attribute node, and setting its InnerText sets the
                // attribute value.
                doc.SelectSingleNode(applicationPath).InnerText = formUid;
                (doc.SelectSingleNode(rowNoColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderRowNoColumn");
                (doc.SelectSingleNode(docEntryColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderDocEntryColumn");
                (doc.SelectSingleNode(docNumColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderDocNumColumn");
                (doc.SelectSingleNode(lineNoColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderLineNoColumn");
                (doc.SelectSingleNode(lineNumColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderLineNumberColumn");
                (doc.SelectSingleNode(itemCodeColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderItemCodeColumn");
                (doc.SelectSingleNode(itemDescColumnPath).Attributes
                    .GetNamedItem("Title") as XmlAttribute).InnerText = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderItemNameColumn");
                var modifiedXml = doc.InnerXml.ToString();
                Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref modifiedXml);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        /// <summary>
        /// Only a click on "asgMorTab" changes the form to pane level 5, which shows the items
        /// placed on that pane. Events from other items leave the pane level unchanged.
        /// </summary>
        private void SwitchPanels(ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "asgMorTab")
                {
                    form.PaneLevel = 5;
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        #endregion Assigning sales orders to manufacturing orders
    }
}
