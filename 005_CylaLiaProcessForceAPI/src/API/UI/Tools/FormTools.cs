using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>Steps on the add-on's forms that many screens share.</summary>
    public static partial class FormTools
    {
        /// <summary>Puts the cursor into the named edit text (the screens' code field after Find/Add mode).</summary>
        public static void SetFocusOnEditTextItem(this Form form, string itemUid)
        {
            ((EditText)form.Items.Item(itemUid).Specific).Active = true;
        }

        /// <summary>
        /// As SetFocusOnEditTextItem, but an item that is missing, hidden or disabled (which cannot
        /// take the cursor) is left alone.
        /// </summary>
        public static void SetFocusSafeOnEditTextItem(this Form form, string itemUid)
        {
            if (form == null || string.IsNullOrEmpty(itemUid))
            {
                return;
            }
            try
            {
                Item item = form.Items.Item(itemUid);
                if (item.Visible && item.Enabled)
                {
                    ((EditText)item.Specific).Active = true;
                }
            }
            catch (System.Exception)
            {
                // The item is not on the form: nothing to focus.
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>
        /// Disables the items unless the logged-on user has full authorization for the user
        /// permission (a superuser has it always).
        /// </summary>
        public static void DisableControlsIfHaventPermission(SAPbouiCOM.Form form, string[] itemUids, string permissionId)
        {
            if (IsEnabledAccordingPermission(permissionId))
            {
                return;
            }
            foreach (string itemUid in itemUids)
            {
                form.Items.Item(itemUid).Enabled = false;
            }
        }

        /// <summary>
        /// Turns the form-managed attribute off for the items in every form mode unless the logged-on
        /// user has full authorization for the user permission.
        /// </summary>
        public static void DisableControlsIfHaventPermission(SAPbouiCOM.Form form, string[] itemUids, string permissionId, SAPbouiCOM.BoAutoManagedAttr attribute)
        {
            if (IsEnabledAccordingPermission(permissionId))
            {
                return;
            }
            foreach (string itemUid in itemUids)
            {
                form.Items.Item(itemUid).SetAutoManagedAttribute(attribute, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers (the routing, quality control test and test protocol screens: a
    // double click on a column title of their matrix or grid).
    public static partial class FormTools
    {
        /// <summary>
        /// Sorts the matrix or grid by the column when it is one of the columns that may be sorted,
        /// in the order given; the next click sorts the other way.
        /// </summary>
        public static void SortMatriOrGrid(Form form, string itemUid, string columnUid, List<string> sortSupportedColumns, ref BoGridSortType sortType)
        {
            if (!sortSupportedColumns.Contains(columnUid))
            {
                return;
            }
            Item item = form.Items.Item(itemUid);
            if (item.Type == BoFormItemTypes.it_GRID)
            {
                ((SAPbouiCOM.Grid)item.Specific).Columns.Item(columnUid).TitleObject.Sort(sortType);
            }
            else
            {
                ((Matrix)item.Specific).Columns.Item(columnUid).TitleObject.Sort(sortType);
            }
            sortType = sortType == BoGridSortType.gst_Ascending ? BoGridSortType.gst_Descending : BoGridSortType.gst_Ascending;
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from their callers: the test protocol screen's initializer and data handler.
    public static partial class FormTools
    {
        /// <summary>The index of each column of a matrix by its UID, as the matrix held them when made.</summary>
        public class MatrixColumns
        {
            private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

            public MatrixColumns(Matrix matrix)
            {
                Columns columns = matrix.Columns;
                for (int i = 0; i < columns.Count; i++)
                    indexes[columns.Item(i).UniqueID] = i;
            }
        }

        /// <summary>
        /// Enables the transactions tab's controls by the protocol's transaction flags, as the screen's
        /// item handler does when those check boxes are clicked: the business partner for goods receipt
        /// PO or A/P invoice, the main business partner for pick receipt or goods receipt, the operation
        /// for a manufacturing order, the work order check box when an operation is set, the serial
        /// number box for a manufacturing order or pick receipt (both always in find mode).
        /// </summary>
        public static void SetControlsOnQCTestProtocolForm(Form form, ITestProtocol protocol)
        {
            bool find = form.Mode == BoFormMode.fm_FIND_MODE;
            form.Items.Item("trsBPCTbx").Enabled = protocol.U_TrsPurApInv == YesNoType.Yes || protocol.U_TrsPurGdsRcptPo == YesNoType.Yes;
            form.Items.Item("trsMBPTbx").Enabled = protocol.U_TrsMnfPickRcpt == YesNoType.Yes || protocol.U_TrsMnfGdsRcpt == YesNoType.Yes;
            form.Items.Item("trsOprCmb").Enabled = protocol.U_TrsMnfOrder == YesNoType.Yes;
            form.Items.Item("trsMWOOChk").Enabled = find || (protocol.U_TrsMnfOrder == YesNoType.Yes && !string.IsNullOrEmpty(protocol.U_TrsOprCode));
            form.Items.Item("trsSnBtCbx").Enabled = find || protocol.U_TrsMnfOrder == YesNoType.Yes || protocol.U_TrsMnfPickRcpt == YesNoType.Yes;
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from their callers: the maintainable item screen's tools (assigned objects and meter controls),
    // and the lock of a document whose status ends its editing (orders, meter and inspection readings).
    public static partial class FormTools
    {
        /// <summary>
        /// Disables the form's edit fields, combo boxes and matrices (the items a screen's handlers count as
        /// editable); a document whose status ends its editing is shown so. Extended edits and buttons stay.
        /// </summary>
        public static void DisableEditableItems(Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type == BoFormItemTypes.it_EDIT || item.Type == BoFormItemTypes.it_MATRIX || item.Type == BoFormItemTypes.it_COMBO_BOX)
                    item.Enabled = false;
            }
        }

        /// <summary>
        /// Makes each of the controls editable in the modes given when it is in the editable list, else
        /// gives it the behaviour given.
        /// </summary>
        public static void SetControlsAutoManagedAttribute(SAPbouiCOM.Items items, List<string> controls, List<string> editableControls, BoAutoFormMode modes, BoModeVisualBehavior value)
        {
            foreach (string uid in controls)
            {
                items.Item(uid).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)modes,
                    editableControls.Contains(uid) ? BoModeVisualBehavior.mvb_True : value);
            }
        }

        /// <summary>True when the logged-on user has full authorization for the permission (a superuser always).</summary>
        public static bool IsEnabledAccordingPermission(string permissionId)
        {
            return CylaLia.ProcessForce.API.Tools.AuthorizationUtils.GetAuthorizationType(string.Empty, ConnectionHolder.Company.UserName, permissionId)
                == CylaLia.ProcessForce.API.Tools.AuthorizationType.Full;
        }

        /// <summary>When the edit text is among the controls, ties its choose-from-list (and alias) to it again.</summary>
        public static void ActivateCflFix(SAPbouiCOM.Items items, List<string> controls, string itemUid, string cflUid, string alias)
        {
            if (!controls.Contains(itemUid))
                return;
            EditText edit = items.Item(itemUid).Specific;
            edit.ChooseFromListUID = cflUid;
            edit.ChooseFromListAlias = alias;
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers: the QC test pool screen's handlers (after a pool loads, after a test
    // protocol or transaction type is chosen) and the QC test tools that open a new pool.
    public static partial class FormTools
    {
        /// <summary>
        /// Enables the pool screen's transaction document boxes by the pool's transaction type, as the
        /// screen's item handler does when a transaction type is chosen: the document series and number
        /// always, the operation only for a manufacturing order operation ("MO"). The screen's handlers
        /// call it also when the pool's parameters come from its quality plan; which other controls that
        /// changes, no file tells.
        /// </summary>
        public static void SetControlsOnQCTestPoolForm(Form form, IQualityControlTestPool pool)
        {
            form.Items.Item("MnfSerCmb").Enabled = true;
            form.Items.Item("MnfDcNTbx").Enabled = true;
            form.Items.Item("MnfOCdTbx").Enabled = pool.U_TransType == "MO";
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its caller: the fields the add-on adds to the client's batch number setup screen
    // (label, item code and its link) take the font of a field of the client's own beside them.
    public static partial class FormTools
    {
        /// <summary>
        /// The items take the font size of the reference item (an item without a size of its own shows the
        /// client's font, as fontSize 0); with withHeight also its height. defaultFontSize is the size
        /// they take when the reference has none.
        /// </summary>
        public static void UpdateFontSize(Item[] items, Item reference, bool withHeight, int defaultFontSize)
        {
            int fontSize = reference.FontSize > 0 ? reference.FontSize : defaultFontSize;
            foreach (Item item in items)
            {
                item.FontSize = fontSize;
                if (withHeight)
                    item.Height = reference.Height;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers: the test protocol screen's item handler (TestProtocolEventHandler.ComboSelect), which
    // resets a property line's upper value when its expression changes and then lets that value be typed
    // only where the expression uses it: "between" (BT), the one expression the QC results compare with
    // the upper value too (MultipleTestResultsEventHandler.5, .ColorsAndStatistics).
    public static partial class FormTools
    {
        /// <summary>The property lines a call means: the test properties or the item properties.</summary>
        public enum QCMatrixKind
        {
            Properties,
            QualityControl = Properties,
            ItemProperties,
            // The QC test's test result and item property lines (QualityControlTestTools.PropertyLines).
            TestResult,
            ItemProperty = ItemProperties,
            // The QC test's choose-from-list handler's names: its testing stage (test result) and
            // property tests (item property) lines.
            qmkTestingStage = TestResult,
            qmkPropertyTests = ItemProperties,
        }

        /// <summary>
        /// Makes the "value to" cell (the matrix column bound to U_RangeValueTo of the lines' table) of the
        /// 1-based matrix row editable when the object's current line of that kind has the expression BT.
        /// </summary>
        public static void Set_ValueTo_ColumnAsEditable(Form form, IUDOBean udo, QCMatrixKind kind, int row)
        {
            ChildBeans lines = ((UDOBean)udo).Childs[kind == QCMatrixKind.ItemProperties ? "ItemProperties" : "Properties"];
            bool between = (lines.FieldDictionary["U_Expression"].Value as string) == (string)FieldValueConverter.ToDatabase(ConditionType.ctBetween);
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX)
                    continue;
                Matrix matrix = (Matrix)item.Specific;
                for (int c = 0; c < matrix.Columns.Count; c++)
                {
                    DataBind bind = matrix.Columns.Item(c).DataBind;
                    if (bind.TableName == "@" + lines.TableName && bind.Alias == "U_RangeValueTo")
                        matrix.CommonSetting.SetCellEditable(row, c, between);
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its caller, the QC test screen's data handler (after a test is loaded).
    public static partial class FormTools
    {
        /// <summary>
        /// Sets the QC test screen's controls by the loaded test, as its item handler does when the
        /// transaction changes: the manufacturing operation box is editable for a manufacturing order (MO).
        /// </summary>
        public static void SetControlsOnQCTestForm(Form form, IQualityControlTest2 test)
        {
            form.Items.Item("MnfOCdTbx").Enabled = test.U_TransType == "MO";
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its callers: the QC test tools (QualityControlTestTools.PropertyLines), which recolour a test
    // result or item property line after its result status is set ("so the colour reflects the new
    // result"), and the QC test's context menu handler, which recolours every line (row 0) after a line
    // is added or deleted.
    public static partial class FormTools
    {
        // A judgement (no file gives the colours): failed lines in red, passed lines in green, the others
        // in the default colour (-1, no colour set). The client's colours are BGR numbers.
        private const int FailedFontColor = 0x0000FF, PassedFontColor = 0x008000, DefaultFontColor = -1;

        /// <summary>
        /// Colours the font of the 1-based matrix row (every row when 0) of the lines of that kind by the
        /// line's result status (U_PassFail: F failed, P passed); the matrix is the one whose columns are
        /// bound to the lines' table. Lines without a result status keep the default colour.
        /// </summary>
        public static void SetFontColorInMatrix(Form form, IUDOBean udo, QCMatrixKind kind, int row)
        {
            ChildBeans lines = ((UDOBean)udo).Childs[kind == QCMatrixKind.TestResult ? "TestResults" : kind == QCMatrixKind.ItemProperties ? "ItemProperties" : "Properties"];
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type != BoFormItemTypes.it_MATRIX)
                    continue;
                Matrix matrix = (Matrix)item.Specific;
                bool bound = false;
                for (int c = 0; c < matrix.Columns.Count; c++)
                    bound |= matrix.Columns.Item(c).DataBind.TableName == "@" + lines.TableName;
                if (!bound)
                    continue;
                for (int line = 0; line < lines.Count; line++)
                {
                    if (row > 0 && line != row - 1)
                        continue;
                    lines.SetCurrentLine(line);
                    string status = lines.FieldDictionary.ContainsKey("U_PassFail") ? lines.FieldDictionary["U_PassFail"].Value as string : null;
                    matrix.CommonSetting.SetRowFontColor(line + 1, status == "F" ? FailedFontColor : status == "P" ? PassedFontColor : DefaultFontColor);
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from their callers: the QC test screen's item handlers (QualityControlTestEventHandler.ItemEvents, .ChooseFromList),
    // which recolour a test result or item property line (row 0: every line) and name a transfer's screen
    // by the "You can also" entry that starts it.
    public static partial class FormTools
    {
        /// <summary>Colours every line of that kind by its result status.</summary>
        public static void SetFontColorInMatrix(Form form, IUDOBean udo, QCMatrixKind kind)
        {
            SetFontColorInMatrix(form, udo, kind, 0);
        }

        /// <summary>Colours the test result line of the 1-based row (every line when 0).</summary>
        public static void ColorQCTestFormTestPropertyMatrix(Form form, IUDOBean udo, int row)
        {
            SetFontColorInMatrix(form, udo, QCMatrixKind.TestResult, row);
        }

        /// <summary>Colours the item property line of the 1-based row (every line when 0).</summary>
        public static void ColorQCTestFormItemPropertyMatrix(Form form, IUDOBean udo, int row)
        {
            SetFontColorInMatrix(form, udo, QCMatrixKind.ItemProperties, row);
        }

        /// <summary>
        /// The text of the QC test's "You can also" entry (the texts the QC test screen gives its entries,
        /// QualityControlTestForm.AddValidateValuesToYouCanAlsoButton); an unknown entry has none.
        /// </summary>
        public static string GetYouCanAlsoButtonItemsTranslation(string itemId)
        {
            bool sample = itemId.StartsWith("ST") && !itemId.StartsWith("STA") || itemId.StartsWith("TR") && !itemId.StartsWith("TRA");
            string action = itemId.StartsWith("ST") ? (sample ? "DORBEFEN_QCTest_CreateStockTransferForSampleSize" : "DORBEFEN_QCTest_CreateStockTransfer")
                : itemId.StartsWith("TR") ? (sample ? "DORBEFEN_QCTest_CreateStockTransferRequestForSampleSize" : "DORBEFEN_QCTest_CreateStockTransferRequest") : null;
            if (itemId == "NC")
                return Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateNCMRTest");
            if (action == null)
                return string.Empty;
            return string.Format("{0} {1}", Translation.GetTranslatedMessage(action),
                Translation.GetTranslatedMessage(itemId.Contains("->") ? "DORBEFEN_QCTest_StockTransferToQCWarehouse" : "DORBEFEN_QCTest_StockTransferFromQCWarehouse"));
        }
    }
}
