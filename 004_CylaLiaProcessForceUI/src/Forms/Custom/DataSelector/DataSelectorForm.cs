/*
 * Configures and opens a grid-based selection form that lists rows from a DataTable, a SQL query
 * or a key-to-values collection, and passes the rows the user picks back to the caller. All
 * configuration lives in static members, so callers set Title, FormUid, DataTable, grid arrays and
 * collapse options before calling an OpenForm overload, and every open shares that one state.
 * OpenForm loads the form, registers the caller's event arguments in
 * DataSelectorHolder.Representations under the new form's unique id, then either hands a single
 * result straight to DataSelectorEventHandler or shows the form. InitializeForm fills the form's
 * "dataTable" from the configured source and sets up search and grid columns. SetValues copies the
 * chosen rows into Values, and Dispose clears the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Screen.WindowSize;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.DataSelector;
using CylaLia.Core.DI.Tools;
using System.Collections;
using CylaLia.Core.UI.Forms.FormRemarks;
namespace CylaLia.ProcessForce.UI.Forms.Custom.DataSelector
{
    [LoadForm("", "UI/Forms/Custom/DataSelector/DORBEFEN_DataSelectorForm.xml", new string[] { "DataSelector" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForce)]
    internal partial class DataSelectorForm : AbstractFormInitializer
    {
        #region Public Variables
        #region DataSelector Form parameters
        internal class Controls
        {
            /// <summary>
            /// Names of the columns SetValues reads from each selected row; filled from the data
            /// table's columns and cleared by ClearCollections.
            /// </summary>
            internal static List<string> GridColumns;

        }
        internal class DataSources
        {
            internal class DataTables
            {
                internal static List<string> DataTableColumns;
            }
        }

        public enum ExpandTypeEnum
        {
            noExpand,
            ExpandAll,
            CollapseAll
        }
        // Used by InitializeForm only while AllowCollapsed is true; ResetCollapse sets it back to
        // noExpand after every OpenForm.
        private static ExpandTypeEnum _expandType = ExpandTypeEnum.noExpand;
        private static bool _AllowCollapsed = false;
        public static bool AllowCollapsed
        {
            get
            {
                return _AllowCollapsed;
            }
            set
            {
                _AllowCollapsed = value;
            }
        }

        public static ExpandTypeEnum ExpandType
        {
            get
            {
                return _expandType;
            }
            set
            {
                _expandType = value;
            }
        }

        // Passed to the grid's CollapseLevel only when AllowCollapsed is true, otherwise the grid
        // gets 0.
        private static int _CollapseLevel = 0;
        public static int CollapseLevel
        {
            get
            {
                return _CollapseLevel;
            }
            set
            {
                _CollapseLevel = value;
            }
        }

        private static string title;
        public static string Title
        {
            get { return title; }
            set { title = value; }
        }
        // Must be set before the form initializes: InitializeForm throws a translated exception
        // when it is empty and otherwise copies it to DataSelectorHolder.FormUid.
        private static string formUid;
        public static string FormUid
        {
            get { return formUid; }
            set { formUid = value; }
        }
        private static string infoMessage;
        public static string InfoMessage
        {
            get { return infoMessage; }
            set { infoMessage = value; }
        }
        private static SAPbouiCOM.DataTable dataTable;
        // Accepts a SQL string, stored for InitializeForm to execute, or an SAPbouiCOM.DataTable,
        // whose column names go into both column lists at once. Any other type throws, but only
        // after ClearCollections has already wiped the previous setup, including the grid arrays
        // and Values. Assigning null changes nothing.
        public static object DataTable
        {
            get { return dataTable; }
            set
            {
                if (value != null)
                {
                    ClearCollections();
                    if (value is string)
                    {
                        sqlQuery = value as string;
                    }
                    else if (value is SAPbouiCOM.DataTable)
                    {
                        dataTable = value as SAPbouiCOM.DataTable;

                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            Controls.GridColumns.Add(dataTable.Columns.Item(i).Name);
                            DataSources.DataTables.DataTableColumns.Add(dataTable.Columns.Item(i).Name);
                        }
                    }
                    else
                    {
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorWrongDataTableExceptionMessage"));
                    }
                }
            }
        }
        // Visibility, caption and width arrays are matched to grid columns by position; a null or
        // shorter array leaves the remaining columns at their defaults.
        private static bool[] visibles;
        public static bool[] GridVisibles
        {
            get { return visibles; }
            set { visibles = value; }
        }
        private static string[] captions;
        public static string[] GridCaptions
        {
            get { return captions; }
            set { captions = value; }
        }
        private static int[] widths;
        public static int[] GridWidths
        {
            get { return widths; }
            set { widths = value; }
        }

        // Selected rows keyed by row number, each mapping column name to cell value; the
        // SortedList keeps row numbers in ascending order.
        private static SortedList<Int32, Dictionary<string, object>> values;

        public static SortedList<int, Dictionary<string, object>> Values
        {
            get { return values; }
        }
        // Chooses ms_Auto selection when true and ms_Single when false; neither ResetCollapse nor
        // ResetMembers changes it, so a value set once stays for later opens.
        public static bool MultipleSelection = true;
        #endregion
        #endregion

        #region Public Methods
        public DataSelectorForm(Application application) : base(application)
        {

            // Every new instance wipes the static configuration, so a caller's settings must be
            // made after this constructor has run and before the form initializes.
            ResetMembers();
            AutoHandleVisibility = true;
        }

        // Called at the end of each OpenForm so collapse options and AutoCallWhenOneResult apply
        // to one open only and do not carry over to the next.
        private static void ResetCollapse()
        {
            AllowCollapsed = false;
            ExpandType = ExpandTypeEnum.noExpand;
            CollapseLevel = 0;
            AutoCallWhenOneResult = true;
        }
        // Clears each row dictionary before emptying Values, then drops the grid arrays, the
        // query, the collection and both column lists. The title, info message, FormUid and the
        // stored dataTable are left as they are.
        private static void ClearCollections()
        {
            foreach (Dictionary<string, object> dicItem in values.Values)
            {
                dicItem.Clear();
            }

            values.Clear();

            captions = null;
            visibles = null;
            widths = null;
            sqlQuery = string.Empty;
            dataCollection = null;
            Controls.GridColumns.Clear();
            DataSources.DataTables.DataTableColumns.Clear();
        }

        private static void ResetMembers()
        {
            title = String.Empty;
            infoMessage = String.Empty;
            dataTable = null;
            FindByColumnName = String.Empty;
            values = new SortedList<int, Dictionary<string, object>>();
            captions = null;
            visibles = null;
            widths = null;
            sqlQuery = String.Empty;
            dataCollection = null;
            formUid = String.Empty;
            Controls.GridColumns = new List<string>();
            DataSources.DataTables.DataTableColumns = new List<string>();
        }

        // This returns the first column that is both visible and has a positive width, or 0
        // when there is none.
        private static int GetFirstVisibleIndex()
        {
            // Missing array entries count as visible and wide. Example: visibles {false, true,
            // true} and widths {100, 0, 80} skip column 0 (hidden) and column 1 (width 0) and
            // return 2.
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                if ((visibles == null || i >= visibles.Length || visibles[i]) && (widths == null || i >= widths.Length || widths[i] > 0))
                {
                    return i;
                }
            }
            return 0;
        }

        // rowsCount is read from the grid right after loading, before CheckIfneedsToOpen can pass
        // a single row on, and travels with the event arguments under the form's unique id.
        public static Form OpenForm(string TypeOfCFL, PItemEvent itemEvent, bool IsModalForMasterForm = true)
        {
            // FormDispatcher runs FormInitializator, so the static configuration must already be
            // in place at this call.
            Form frm = FormDispatcher.Dispatch(FormInitializator).LoadForm(null);
            int rowsCount = (frm.Items.Item("grid").Specific as SAPbouiCOM.Grid).Rows.Count;
            var evargs = new DataSelectotEventArgs(itemEvent.ColUID, itemEvent.FormUID, itemEvent.Row, TypeOfCFL, frm.UniqueID, frm.UniqueID, IsModalForMasterForm, itemEvent.FormTypeEx, itemEvent.ItemUID);
            evargs.rowsCount = rowsCount;
            DataSelectorHolder.Representations.Add(frm.UniqueID, evargs);
            CheckIfneedsToOpen(frm);
            ResetCollapse();
            return frm;
        }

        // Registers event arguments the caller has already built, unchanged, instead of deriving
        // them from an item event.
        public static Form OpenForm(string TypeOfCFL, DataSelectotEventArgs evargs, bool IsModalForMasterForm = true)
        {
            Form frm = FormDispatcher.Dispatch(FormInitializator).LoadForm(null);
            DataSelectorHolder.Representations.Add(frm.UniqueID, evargs);
            CheckIfneedsToOpen(frm);
            ResetCollapse();
            return frm;
        }

        public static Form OpenForm(string MasterFormUID, string MasterTypeEx, string Type, bool IsModalForMasterForm = true, string Coluid = "", int RowNo = 0)
        {
            Form frm = FormDispatcher.Dispatch(FormInitializator).LoadForm(null);
            // Builds the event arguments from the master form's id, type and the given column and
            // row, with the new form's unique id.
            DataSelectotEventArgs evargs = new DataSelectotEventArgs(Coluid, MasterFormUID, RowNo, Type, frm.UniqueID, IsModalForMasterForm, MasterTypeEx);
            DataSelectorHolder.Representations.Add(frm.UniqueID, evargs);
            CheckIfneedsToOpen(frm);
            ResetCollapse();
            return frm;
        }

        // With AutoCallWhenOneResult off the form is always shown. With it on, exactly one row in
        // "dataTable" is passed straight to DataSelectorEventHandler as row 0 and the form is not
        // made visible here; zero or several rows show the form.
        private static void CheckIfneedsToOpen(Form frm)
        {
            if (!AutoCallWhenOneResult)
            {
                frm.Visible = true;
                return;
            }
            SAPbouiCOM.DataSource ds = frm.DataSources;
            SAPbouiCOM.DataTables dts = ds.DataTables;
            SAPbouiCOM.DataTable dt = dts.Item("dataTable");
            try
            {
                if (!dt.IsEmpty && dt.Rows.Count == 1)
                {
                    List<int> rowNumbers = new List<int>(1) { 0 };
                    DataSelectorEventHandler.PassEvent(frm, rowNumbers);
                    // Sends Ctrl+Tab through the application after the single row has been passed
                    // on.
                    ConnectionHolder.Application.SendKeys("^{Tab}");
                    return;
                }
                else
                {
                    frm.Visible = true;
                }
            }
            finally
            {
                // Runs on every path, including the early return after auto-selection, so the
                // three COM objects are released each time.
                Memory.ReleaseComObject(new object[] { dt, dts, ds });
            }
        }
        #endregion

        #region Override Methods
        public override void InitializeForm(Form form)
        {
            // Hidden while it is being filled; the finally blocks below decide when it becomes
            // visible.
            form.Visible = false;
            if (String.IsNullOrEmpty(formUid))
            {
                throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorNoFormUidExceptionMessage"));
            }
            DataSelectorHolder.FormUid = formUid;
            // Reduces to: a stored DataTable, a non-empty query, or a non-empty collection. The
            // query wins over the collection, and the collection over the stored table.
            if (dataTable != null || (dataTable == null && !String.IsNullOrEmpty(sqlQuery)) || (dataTable == null && String.IsNullOrEmpty(sqlQuery) && dataCollection != null && dataCollection.Count > 0))
            {
                try
                {
                    form.Freeze(true);

                    #region Set Titles
                    if (!String.IsNullOrEmpty(title))
                    {
                        form.Title = title;
                    }
                    else
                    {
                        form.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormTitle");
                    }
                    if (!String.IsNullOrEmpty(infoMessage))
                    {
                        (form.Items.Item("infoMsg").Specific as SAPbouiCOM.StaticText).Caption = infoMessage;
                    }
                    else
                    {
                        (form.Items.Item("infoMsg").Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorInfoFindMessage");
                    }
                    #endregion
 
                    #region DataSource
                    if (!String.IsNullOrEmpty(sqlQuery))
                    {
                        SAPbouiCOM.DataTable tmp = form.DataSources.DataTables.Item("dataTable");
                        tmp.ExecuteQuery(sqlQuery);

                        // The query's result replaces any stored table, and its column names fill
                        // both column lists for SetValues.
                        dataTable = tmp;
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            Controls.GridColumns.Add(dataTable.Columns.Item(i).Name);
                            DataSources.DataTables.DataTableColumns.Add(dataTable.Columns.Item(i).Name);
                        }
                    }
                    else if (dataCollection != null && dataCollection.Count > 0)
                    {
                        SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Item("dataTable");

                        // Every key becomes its own column, and its n-th value goes to row n, so the
                        // columns line up.
                        foreach (String key in dataCollection.Keys)
                        {
                            if (!Controls.GridColumns.Contains(key))
                            {
                                Controls.GridColumns.Add(key);
                            }

                            dt.Columns.Add(key, BoFieldsType.ft_AlphaNumeric, 254);

                            int row = 0;
                            foreach (String val in dataCollection[key])
                            {
                                if (dt.Rows.Count <= row)
                                    dt.Rows.Add(1);
                                dt.SetValue(key, row++, val);
                            }
                        }

                        // Three keys are traced below: A with values {x, y, z} and B with {p, q}
                        // give three rows, and row 2 of column B is never set. Every column is
                        // alphanumeric with length 254.
                        form.DataSources.DataTables.Item("dataTable").CopyFrom(dt);
                        // Assigning DataTable calls ClearCollections, which nulls widths, captions
                        // and visibles. Widths, captions and visibles are saved and restored
                        // around the call.
                        int[] gridWidths = GridWidths;
                        string[] gridCaptions = GridCaptions;
                        bool[] gridVisibles = GridVisibles;
                        DataTable = form.DataSources.DataTables.Item("dataTable");
                        GridWidths = gridWidths;
                        GridCaptions = gridCaptions;
                        GridVisibles = gridVisibles;
                    }
                    else if (dataTable != null)
                    {
                        // The caller's table is copied into the form's own data source, and
                        // dataTable then points at the form's copy, so SetValues reads the rows
                        // the grid shows.
                        form.DataSources.DataTables.Item("dataTable").CopyFrom(dataTable);
                        dataTable = form.DataSources.DataTables.Item("dataTable");
                    }
                    #endregion
                    #region Choose for Find
                    // When no search column was named, the first visible column with a positive
                    // width becomes the search column, falling back to column 0.
                    if (String.IsNullOrEmpty(FindByColumnName) && (dataTable.Columns.Count > 0))
                    {
                        int index = GetFirstVisibleIndex();
                        FindByColumnName = dataTable.Columns.Item(index).Name;
                    }

                    form.DataSources.UserDataSources.Item("FndColUID").Value = FindByColumnName;
                    // The search column and initial search phrase are cleared after use, so each
                    // applies to one open only.
                    FindByColumnName = String.Empty;
                    if (!String.IsNullOrEmpty(InitSearchPhrase))
                    {
                        form.DataSources.UserDataSources.Item("FindTxUID").Value = InitSearchPhrase;
                    }
                    InitSearchPhrase = String.Empty;
                    #endregion

                    #region Grid Setup
                    SAPbouiCOM.Grid grid = form.Items.Item("grid").Specific as SAPbouiCOM.Grid;
                    int i1 = 0;
                    if (MultipleSelection)
                    {
                        grid.SelectionMode = BoMatrixSelect.ms_Auto;
                    }
                    else
                    {
                        grid.SelectionMode = BoMatrixSelect.ms_Single;
                    }

                    // Columns are made read-only and sortable; i1 walks the grid columns in order,
                    // so array index n configures grid column n.
                    foreach (SAPbouiCOM.GridColumn column in grid.Columns)
                    {
                        column.Editable = false;
                        column.TitleObject.Sortable = true;
                        if (visibles != null && i1 < visibles.Length) column.Visible = visibles[i1];
                        if (captions != null && i1 < captions.Length)
                        {
                            SAPbouiCOM.ColumnTitle ct = column.TitleObject;
                            // Captions longer than 255 characters are cut to their first 255.
                            if (captions[i1].Length > 255)
                            {
                                ct.Caption = captions[i1].Substring(0, 255);
                            }
                            else
                            {
                                ct.Caption = captions[i1];
                            }
                        }

                        if (widths != null && i1 < widths.Length) column.Width = widths[i1];

                        i1++;
                    }

                    if (AllowCollapsed)
                    {
                        grid.CollapseLevel = CollapseLevel;
                        switch (ExpandType)
                        {
                            case ExpandTypeEnum.noExpand:
                                break;
                            case ExpandTypeEnum.ExpandAll:
                                grid.Rows.ExpandAll();
                                break;
                            case ExpandTypeEnum.CollapseAll:
                                grid.Rows.CollapseAll();
                                break;
                            default:
                                break;
                        }
                    }
                    // Without AllowCollapsed the collapse level is set to 0.
                    else
                    {
                        grid.CollapseLevel = 0;
                    }
                    // Row headers show 1-based numbers: row 0 is labelled "1".
                    SAPbouiCOM.RowHeaders Rhs = grid.RowHeaders;
                    Rhs.TitleObject.Caption = "#";
                    for (int i = 0; i < grid.Rows.Count; i++)
                        Rhs.SetText(i, (i + 1).ToString());

                    #endregion
                }
                catch (Exception ex)
                {
                    // Any failure during setup is shown on the status bar instead of being thrown;
                    // the finally block still unfreezes and shows the form.
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormInitException"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                    form.VisibleEx = true;
                }
            }

            // Runs when no source produced a table. It also runs when the collection path fails
            // before DataTable is assigned, since dataTable stays null and the query is empty. The
            // form keeps its titles but its buttons and grid are disabled and a warning is shown.
            if (dataTable == null && String.IsNullOrEmpty(sqlQuery))
            {
                try
                {
                    form.Freeze(true);
                    #region Set Titles
                    if (!String.IsNullOrEmpty(title))
                    {
                        form.Title = title;
                    }
                    else
                    {
                        form.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormTitle");
                    }
                    if (!String.IsNullOrEmpty(infoMessage))
                    {
                        (form.Items.Item("infoMsg").Specific as SAPbouiCOM.StaticText).Caption = infoMessage;
                    }
                    else
                    {
                        (form.Items.Item("infoMsg").Specific as SAPbouiCOM.StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorInfoFindMessage");
                    }
                    #endregion

                    form.Items.Item("selectBtn").Enabled = false;
                    form.Items.Item("cancelBtn").Enabled = false;
                    form.Items.Item("grid").Enabled = false;

                }
                catch (Exception)
                {
                }
                finally
                {
                    form.Freeze(false);
                    // The warning is shown from the finally block, so it appears even if setting
                    // the titles or disabling the items fails.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormInitDataTableError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }
        }

        public override List<Control> GetScalingData()
        {
            #region Resizing
            // The capacity of 1 is only an initial size; the list holds all four entries.
            return new List<Control>(1)
                {
                    new Control("selectBtn",false),
                    new Control("cancelBtn",false),
                    new Control("rectangle", true,true),
                    new Control("grid",true,true)
                };
            #endregion
        }

        // Adds one dictionary per row number, keyed by every name in GridColumns, read from
        // dataTable. Values is not emptied first, so a row number already present makes Add throw.
        // Any such failure, or a failing GetValue, empties all of Values and returns false. A null
        // or empty list returns false without touching Values.
        public static bool SetValues(List<Int32> rowNumbers)
        {
            if (rowNumbers != null && rowNumbers.Count > 0)
            {
                try
                {
                    foreach (int rowNumber in rowNumbers)
                    {
                        values.Add(rowNumber, new Dictionary<string, object>());
                        foreach (string cols in Controls.GridColumns)
                        {
                            values[rowNumber].Add(cols, dataTable.GetValue(cols, rowNumber));
                        }
                    }
                }
                catch (Exception)
                {
                    foreach (Dictionary<string, object> dicItem in values.Values)
                    {
                        dicItem.Clear();
                    }
                    values.Clear();

                    return false;
                }
                return true;
            }
            return false;
        }

        // Clears the collections and the title, message and FormUid, then clears the stored
        // table's rows. If dataTable is null the Clear call throws and the method returns false,
        // after the earlier resets have already taken effect.
        public static bool Dispose()
        {
            try
            {
                ClearCollections();
                title = String.Empty;
                infoMessage = String.Empty;
                formUid = String.Empty;
                dataTable.Clear();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion

        // Sets the defaults once for the type; the instance constructor and ResetCollapse reset
        // most of them again later, but MultipleSelection is set only here.
        static DataSelectorForm()
        {
            MultipleSelection = true;
            _expandType = ExpandTypeEnum.noExpand;
            _AllowCollapsed = false;
            AutoCallWhenOneResult = true;
            dataCollection = null;
        }
    }
}
