using System;
using System.Collections;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.UiUtility;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.FormRemarks;

using CylaLia.ProcessForce.UI.Events.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DataSelector
{
    [LoadForm("UI/Forms/Custom/DataSelector/DORBEFEN_DataSelectorForm.xml", new string[] { "DataSelector" }, RequiredLicenceType.Partner, RequiredLicenceType.Partner)]
    partial class DataSelectorForm : AbstractFormInitializer
    {
        #region Constatns
        internal class Controls
        {
            public static List<string> GridColumns;

        }
        internal class DataSources
        {
            internal class DataTables
            {
                public static List<string> DataTableColumns;
            }
        }

        #endregion

        #region Constructor

        public DataSelectorForm(Application application) : base(application)
        {
            ResetMembers();
            AutoHandleVisibility = true;
        }
        #endregion

        #region Override methods
        /// <summary>
        /// Method loads the form and open it. 
        /// </summary>
        /// <param name="TypeOfCFL">A string containing the CFL type. Use  Events.Custom.DataSelectorEventHandler classes constants. Will be passed to the opeened form</param>
        /// <param name="itemEvent">Item event eg. from ItemPressedBefore, can empty. It will be passed as DataSelectorEventArgs in  DataSelectorHolder.Representations dictionary, using opened forms UniqueID as key.</param>
        /// <param name="IsModalForMasterForm"> Indicates if a modal window (a child window with higher focus) will be opened for master form.</param>
        public static SAPbouiCOM.Form OpenForm(string TypeOfCFL, PItemEvent  itemEvent, bool IsModalForMasterForm = true)
        {
            // Every overload loads the form hidden; CheckIfneedsToOpen decides whether it is shown
            // or answered at once, so the args must be registered before that call.
            Form frm = FormDispatcher.Dispatch(FormInitializator).LoadForm();
            int rowsCount = (frm.Items.Item("grid").Specific as Grid).Rows.Count;
            DataSelectotEventArgs args = new DataSelectotEventArgs(itemEvent.ColUID, itemEvent.FormUID, itemEvent.Row, TypeOfCFL, 
                frm.UniqueID, frm.UniqueID, IsModalForMasterForm, itemEvent.FormTypeEx, itemEvent.ItemUID);
            args.rowsCount = rowsCount;
            // Representations is keyed by the new form's UniqueID; Add throws if the key is
            // already present, so each loaded form may be registered once only.
            DataSelectorHolder.Representations.Add(frm.UniqueID, args);
            CheckIfneedsToOpen(frm);
            // Collapse and auto-call settings are static and reset after every open, so callers
            // must set them again before each OpenForm call.
            ResetCollapse();
            return frm;


        }
        public static SAPbouiCOM.Form OpenForm(string TypeOfCFL, DataSelectotEventArgs evargs, bool IsModalForMasterForm = true)
        {
            Form frm = FormDispatcher.Dispatch(FormInitializator).LoadForm();
            // The caller's args are stored as given; rowsCount is not filled here, unlike the
            // PItemEvent overload.
            DataSelectorHolder.Representations.Add(frm.UniqueID, evargs);
            CheckIfneedsToOpen(frm);
            ResetCollapse();
            return frm;

        }
        public static SAPbouiCOM.Form OpenForm(string MasterFormUID, string MasterTypeEx, string Type, bool IsModalForMasterForm = true, string Coluid = "", int RowNo = 0)
        {
            Form frm = FormDispatcher.Dispatch(FormInitializator).LoadForm();
            DataSelectotEventArgs args = new DataSelectotEventArgs(Coluid, MasterFormUID, RowNo, Type, frm.UniqueID, IsModalForMasterForm, MasterTypeEx);
            DataSelectorHolder.Representations.Add(frm.UniqueID, args);
            CheckIfneedsToOpen(frm);
            ResetCollapse();
            return frm;
        }
        private static void CheckIfneedsToOpen(Form frm)
        {
            // With exactly one row the selection is passed on for row 0 without showing the form;
            // zero or several rows make the form visible.
            if (AutoCallWhenOneResult)
            {
                DataSource sources = frm.DataSources;
                DataTables tabeles = sources.DataTables;
                DataTable dataTable = tabeles.Item("dataTable");
                try
                {
                    if (dataTable.Rows.Count == 1)
                    {
                        List<int> rowNumbers = new List<int>() { 0 };
                        DataSelectorEventHandler.PassEvent(frm, rowNumbers);
                        // The key stroke is sent after the selection is passed, while the hidden
                        // form still exists.
                        ConnectionHolder.Application.SendKeys("^{Tab}");
                    }
                    else
                        frm.Visible = true;
                }
                finally
                {
                    // The DataTable itself is not released here, only the collection and source
                    // wrappers.
                    Memory.ReleaseComObject(tabeles, sources);
                }


            }
            else
                frm.Visible = true;
        }
        public override void InitializeForm(Form form)
        {
            #region Form Initialization
            // The form stays hidden until the data is loaded; visibility is restored in the
            // finally block or by CheckIfneedsToOpen.
            form.Visible = false;
            // FormUid must be set by the caller before the form loads; an empty value aborts
            // initialization with an exception.
            if (string.IsNullOrEmpty(formUid))
                                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorNoFormUidExceptionMessage"));
            else
                DataSelectorHolder.FormUid = formUid;
            // Data may come from three places, tried in this order: an SQL query, a value
            // collection, then a DataTable given by the caller.
            if (dataTable != null||(dataTable == null && !string.IsNullOrEmpty(sqlQuery)) || (dataTable == null && string.IsNullOrEmpty(sqlQuery) && dataCollection != null && dataCollection.Count > 0))
            {
                try
                {
                    form.Freeze(true);
                    if (!string.IsNullOrEmpty(title))
                        form.Title = title;
                    else
                        form.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormTitle");

                    if (!string.IsNullOrEmpty(infoMessage))
                        (form.Items.Item("infoMsg").Specific as StaticText).Caption = infoMessage;
                    else
                        (form.Items.Item("infoMsg").Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorInfoFindMessage");


                        // The query branch wins even when a DataTable is also set, because the
                        // DataTable setter stores a string in sqlQuery only.
                        if (!string.IsNullOrEmpty(sqlQuery))
                    {
                        SAPbouiCOM.DataTable dt = (form.DataSources.DataTables.Item("dataTable"));
                        dt.ExecuteQuery(sqlQuery);
                        dataTable = dt;
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            Controls.GridColumns.Add(dataTable.Columns.Item(i).Name);
                            DataSources.DataTables.DataTableColumns.Add(dataTable.Columns.Item(i).Name);

                        }

                    }
                    else if (dataCollection != null && dataCollection.Count > 0)
                    {
                        SAPbouiCOM.DataTable dt = (form.DataSources.DataTables.Item("dataTable"));
                        foreach (var column in dataCollection.Keys)
                        {
                            if (!Controls.GridColumns.Contains(column))
                                Controls.GridColumns.Add(column);
                            // Every collection column is text of up to 254 characters, whatever
                            // the source values are.
                            dt.Columns.Add(column, BoFieldsType.ft_AlphaNumeric, 254);
                            // The n-th value goes to row n; a row is added only when the table
                            // has fewer rows than values, so the columns line up.
                            int row = 0;
                            foreach (var value in dataCollection[column])
                            {

                                if (dt.Rows.Count <= row)
                                    dt.Rows.Add();
                                dt.SetValue(column, row, value);
                                row++;
                            }
                        }
                        form.DataSources.DataTables.Item("dataTable").CopyFrom(dt);
                        //Workaround ... copying to new added columns does not properly work
                        var widths = GridWidths;
                        var gridCaptions = GridCaptions;
                        var gridVisibles = GridVisibles;
                        DataTable = form.DataSources.DataTables.Item("dataTable");
                        GridWidths = widths;
                        GridCaptions = gridCaptions;
                        GridVisibles = gridVisibles;
                    }
                    else if (dataTable != null)
                    {
                        form.DataSources.DataTables.Item("dataTable").CopyFrom(dataTable);
                        dataTable = form.DataSources.DataTables.Item("dataTable");
                    }
                    // With no search column chosen, the first column that is both visible and has
                    // a positive width is used.
                    if (string.IsNullOrEmpty(FindByColumnName)&& dataTable.Columns.Count>0)
                    {
                        int index = GetFirstVisibleIndex();
                        FindByColumnName = dataTable.Columns.Item(index).Name;

                    }
                    form.DataSources.UserDataSources.Item("FndColUID").Value = FindByColumnName;
                    // FindByColumnName is cleared once copied into the user data source, so it
                    // applies to a single opening.
                    FindByColumnName = string.Empty; 
                    Grid grid = (form.Items.Item("grid").Specific as Grid);
                    int i1 = 0;
                    if (MultipleSelection)
                        grid.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
                    else
                        grid.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Single;
                    // visibles, captions and widths are matched to grid columns by position;
                    // shorter arrays leave later columns unchanged.
                    foreach (GridColumn column in grid.Columns)
                    {
                        column.Editable = false;
                        column.TitleObject.Sortable = true;
                        if (visibles != null)
                            if (i1 < visibles.Length)
                                column.Visible = visibles[i1];
                        if (captions != null)
                            if (i1 < captions.Length)
                            {
                                var title = column.TitleObject;
                                // Captions are cut to 255 characters; longer text is trimmed
                                // rather than rejected.
                                if (captions[i1].Length > 255)
                                    title.Caption = captions[i1].Substring(0, 255);
                                else
                                    title.Caption = captions[i1];
                            }
                        if (widths != null)
                            if (i1 < widths.Length)
                                column.Width = widths[i1];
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
                    // CollapseLevel is set to 0 only when collapsing is not allowed.
                    else
                        grid.CollapseLevel = 0;
                    RowHeaders headers = grid.RowHeaders;
                    headers.TitleObject.Caption = "#";
                    // Row headers show 1-based numbers, so grid row 0 is labelled "1".
                    for (int i = 0; i < grid.Rows.Count; i++)
                        headers.SetText(i, (i + 1).ToString());


                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormInitException"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {  
                    form.Freeze(false);
                    form.VisibleEx = true;
                }
                #endregion

            }
            // This branch also runs after the block above when only a value collection was given,
            // because both dataTable and sqlQuery are still empty then.
            if(dataTable == null&& string.IsNullOrEmpty(sqlQuery))
            {
                try
                {
                    form.Freeze(true);
                    if (!string.IsNullOrEmpty(title))
                        form.Title = title;
                    else
                        form.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormTitle");

                    if (!string.IsNullOrEmpty(infoMessage))
                        (form.Items.Item("infoMsg").Specific as StaticText).Caption = infoMessage;
                    else
                        (form.Items.Item("infoMsg").Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorInfoFindMessage");
                    // Without data the buttons and grid are disabled, and the warning in finally
                    // is shown on every path through this block.
                    form.Items.Item("selectBtn").Enabled = false;
                    form.Items.Item("cancelBtn").Enabled = false;
                    form.Items.Item("grid").Enabled = false;
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorFormInitDataTableError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }
        }

        public override List<Control> GetScalingData()
        {
            return new List<Control>(1) { new Control("selectBtn", false), new Control("cancelBtn", false), new Control("rectangle", true, true), new Control("grid", true, true) };
        }
        #endregion

        #region Class method - public
        
        /// <summary>
        ///  This method is used in form events to get values selected by the operator and to store them in SortedList Values. Call it in FormDataEvent after the [Select] button pressure.
        /// </summary>
        /// <param name="rowNumbers">A list of selected row numbers. Should be retrived from matrix ot Grid objects SelectedRows property.</param>
        /// <returns>True if the method executed properly, otherwise false.</returns>
        public static bool SetValues(List<int> rowNumbers)
        {
            // Null or empty input adds nothing and returns false.
            if (rowNumbers == null || rowNumbers.Count == 0)
                return false;
            try
            {

                foreach (var rowNumber in rowNumbers)
                {
                    // Add throws on a row already in Values; the catch then clears every value
                    // collected so far.
                    values.Add(rowNumber, new Dictionary<string, object>());
                    foreach (var columnName in DataSelectorForm.Controls.GridColumns)
                        values[rowNumber].Add(columnName, dataTable.GetValue(columnName, rowNumber));
                }

            }
            catch (Exception)
            {
                foreach (Dictionary<string, object> val in values.Values)
                    val.Clear();
                values.Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method clears all static members values. Call it after passing events in form data event.
        /// </summary>
        /// <returns>True if the method executed properly, otherwise false.</returns>
        public static bool Dispose()
        {
            try
            {
                ClearCollections();
                title = string.Empty;
                infoMessage = string.Empty;
                formUid = string.Empty;
                // This throws when dataTable is null, and the method then returns false after the
                // strings were already cleared.
                dataTable.Clear();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region Class properies - Static public
        public enum ExpandTypeEnum
        {
            noExpand,
            ExpandAll,
            CollapseAll

        };
        /// <summary>
        /// Property containing a value indicating method of initial data expand (if form is rendered with collapsed data)
        /// </summary>
        public static ExpandTypeEnum ExpandType { get => _expandType; set => _expandType = value; }
        /// <summary>
        /// Property containing a flag indicating if to allow collapse grid
        /// </summary>
        public static bool AllowCollapsed { get => _AllowCollapsed; set => _AllowCollapsed = value; }
        /// <summary>
        /// Number of levels to which data in grid should be collapsed in initial form load
        /// </summary>
        public static int CollapseLevel { get => _CollapseLevel; set => _CollapseLevel = value; }
        /// <summary>
        /// A string containing CFL title.
        /// </summary>
        public static string Title { get => title; set => title = value; }
        /// <summary>
        /// A string containing an opened form unique ID value.
        /// </summary>
        public static string FormUid { get => formUid; set => formUid = value; }
        /// <summary>
        /// A string containing an information message, wich is displayed in lower left corner of the form.
        /// </summary>
        public static string InfoMessage { get => infoMessage; set => infoMessage = value; }
        /// <summary>
        /// Data to be displayed in form grid. SAPbouiCOM.DataTable object, or string containing sql query will be accepted.
        /// If the object is not of type SAPbouiCOM.DataTable nor string, an exception will be thrown.
        /// </summary>
        public static object DataTable { get => dataTable; 
            set 
            {
                // Null is ignored and leaves all current settings as they are.
                if (value != null)
                {
                    // Setting data clears the captions, visibles, widths and column lists, so
                    // those arrays must be assigned after DataTable.
                    ClearCollections();
                    if (value is string)
                        sqlQuery = value as string ;
                    else if (value is SAPbouiCOM.DataTable)
                    {
                        dataTable = value as SAPbouiCOM.DataTable;
                        // For a DataTable the column list is taken from it now; a query's columns
                        // are read only when the form is initialized.
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            Controls.GridColumns.Add(dataTable.Columns.Item(i).Name);
                            DataSources.DataTables.DataTableColumns.Add(dataTable.Columns.Item(i).Name);

                        }


                    }
                    else
                        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_DataSelectorWrongDataTableExceptionMessage"));
                }


            }
        }
        /// <summary>
        /// An array of bools, whose values indicates, if the Data corrresponding column should be visible on the form's grid.
        /// If the array has less than necesary items, it will consume as many of them as it can.
        /// </summary>
        public static bool[] GridVisibles { get => visibles; set => visibles = value; }
        /// <summary>
        /// An array of strings, containing caption lable for Data columns.
        /// If the array has less than necesary items, it will consume as many of them as it can.
        /// </summary>
        public static string[] GridCaptions { get => captions; set => captions = value; }
        /// <summary>
        /// An array of integers, containing widths of Data columns.
        /// If the array has less than necesary items, it will consume as many of them as it can.
        /// </summary>
        public static int[] GridWidths { get => widths; set => widths = value; }
        /// <summary>
        /// Sorted list, containing values selected by the operator. It should be populated inside FormDataEvent, after the [Select] button has been pressed, using method SetValues.
        /// </summary>
        public static SortedList<int, Dictionary<string, object>> Values => values;
        #endregion
        #region Class methods - private

        /// <summary>
        /// This method resets values used to collapse grid data
        /// </summary>
        private static void ResetCollapse()
        {
            DataSelectorForm.AllowCollapsed = false;
            ExpandType = ExpandTypeEnum.noExpand;
            CollapseLevel = 0;
            AutoCallWhenOneResult = true;
        }
        /// <summary>
        /// Method used to clear internal data containers
        /// </summary>
        private static void ClearCollections()
        {
            foreach (Dictionary<string, object> vals in values.Values)
                vals.Clear();
            values.Clear();
            captions = null;
           visibles=null;
             widths = null;
             sqlQuery = string.Empty;
             dataCollection = null;
            Controls.GridColumns.Clear();
            DataSources.DataTables.DataTableColumns.Clear();

        }
        /// <summary>
        /// Method used to reset values to inital - empty values
        /// </summary>
        private static void ResetMembers()
        {
            title = string.Empty;
            infoMessage = string.Empty;
            dataTable = null;
            FindByColumnName = string.Empty;
            values = new SortedList<int, Dictionary<string, object>>();
            captions = null;
            visibles = null;
            widths = null;
            sqlQuery = string.Empty;
            dataCollection = null;
            formUid = string.Empty;
            Controls.GridColumns = new List<string>();
            DataSources.DataTables.DataTableColumns = new List<string>();
        }
        /// <summary>
        /// Method returns a first visible index of Data element. If internal arrays have set pointer to non visible index, it will return greater index value from visibles or widths array.
        /// </summary>
        /// <returns></returns>
        private static int GetFirstVisibleIndex()
        {
            // vis ends as the index of the first true entry, or the array length when none is
            // true; { false, false, true } gives 2.
            int vis = 0;
            if (visibles != null)
                for (int i = 0; i < visibles.Length; i++)
                {
                    vis = i;
                    if (visibles[i])
                        break;
                    vis = i + 1;
                }
            int wid = 0;
            if (widths != null)
            for (int i = 0; i < widths.Length; i++)
            {
                wid = i;
                if (widths[i] > 0)
                    break;
                wid = i+1;

            }
            // Starting from the greater of the two indices, the search moves on until a column
            // passes both tests.
            int index = Math.Max(vis, wid);
            while ((visibles != null && index < visibles.Length && !visibles[index]) || (widths != null && index < widths.Length && widths[index] <= 0))
                index++;
            return index;
        }
        #endregion
        #region Private memebers
        static DataSelectorForm()
        {
            MultipleSelection = true;
            _expandType = ExpandTypeEnum.noExpand;
            _AllowCollapsed = false;
            AutoCallWhenOneResult = true;
            dataCollection = null;
        }
        
        #endregion

    }
}
