/*
 * Prepares the manufacturing order schedule results form each time it opens: it fills the resource
 * group combo, binds the group/resource option pair to one data source, sets up the grid columns,
 * and loads a ScheduleResultModel built from values placed on the class before the form opened
 * (such as MRPData, FromMRP and FromSalesOrder). Several of those values are cleared once the
 * model is built, so the next opening starts from defaults unless a caller sets them again. The
 * model and a ColumnIndexes snapshot of grid column positions are stored in FormDataHolder, keyed
 * by the form's UniqueID and the names "Model" and "columnIndexes". A background thread then
 * nudges the form size.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools.MRP;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm("UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResults.xml", new string[] { "DORBEFEN_MORSEMRESH" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProcessForce)]
    public partial class MORScheduleResultsForm : AbstractFormInitializer
    {
        public MORScheduleResultsForm(Application app) : base(app) { }

        public partial class ColumnIndexes
        {
            /// <summary>
            /// Records each recognised column's 1-based position (loop index plus one). For
            /// example, a grid whose third column is "Quantity" gives QtyColumnIndex = 3. Columns
            /// absent from the grid leave their field untouched.
            /// </summary>
            public ColumnIndexes(Grid grd)
            {
                var cols = grd.Columns;
                int collength = cols.Count;
                for (int i = 0; i < collength; i++)
                {
                    string uid = cols.Item(i).UniqueID;
                    if (uid == "Routing") Routing = i + 1;
                    if (uid == "Series") series = i + 1;
                    if (uid == "SchDate") PlandedDate = i + 1;
                    if (uid == "Quantity") QtyColumnIndex = i + 1;
                    if (uid == "SchTime") PlandedEndTime = i + 1;
                    if (uid == "Direction") Direction = i + 1;
                    if (uid == "ReqDate") RequiredDate = i + 1;
                    if (uid == "ReqTime") RequiredTime = i + 1;
                    if (uid == "DelDate") DeliveryDate = i + 1;
                    if (uid == "DelTime") DeliveryTime = i + 1;
                    if (uid == "OrgDelDaT") OrgDelDaT = i + 1;
                }
            }
        }
        public override void InitializeForm(Form form)
        {
            form.DataSources.UserDataSources.Item("period").Value = "1";
            form.DataSources.UserDataSources.Item("FolderDS").Value = "1";
            SelectDefaultFolder(form);
            this.PopulateResourceGroups(form);
            // Both option buttons bind to the single user data source rscOrGrp with opposite ValOn
            // values. The source therefore holds Y when grouping by resource group and N when
            // grouping by resource. GroupWith makes the two buttons mutually exclusive.
            OptionBtn groupRadio = form.Items.Item("byGrpOpt").Specific;
            groupRadio.ValOff = "N";
            groupRadio.ValOn = "Y";
            groupRadio.DataBind.SetBound(true, "", "rscOrGrp");
            groupRadio.GroupWith("byRscOpt");
            OptionBtn resourceRadio = form.Items.Item("byRscOpt").Specific;
            resourceRadio.ValOff = "Y";
            resourceRadio.ValOn = "N";
            resourceRadio.DataBind.SetBound(true, "", "rscOrGrp");
            // Title is static and is not reset here, so a title set once also applies to later
            // openings.
            if (!string.IsNullOrEmpty(Title))
            {
                form.Title = Title;
            }
            Grid grd = form.Items.Item("9").Specific;
            grd.CommonSetting.EnableArrowKey = true;

            Grid glg = form.Items.Item("loadGrid").Specific;
            glg.CommonSetting.EnableArrowKey = true;

            UITools.SetExpandTypeToCombobox(form, "perioCbx");
            var cols = grd.Columns;

            (cols.Item("Direction") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
            (cols.Item("Direction") as ComboBoxColumn).ExpandType = BoExpandType.et_DescriptionOnly;
            (cols.Item("Status") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
            (cols.Item("Series") as ComboBoxColumn).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_View);
            (cols.Item("Series") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;

            // An empty ScheduleMode leaves SchMtd as the form XML defines it. ScheduleMode
            // defaults to "F" and is not reset after loading.
            if (!string.IsNullOrEmpty(ScheduleMode)) { form.DataSources.UserDataSources.Item("SchMtd").Value = ScheduleMode; }
            form.DataSources.UserDataSources.Item("LockQty").Value = "Y";
            form.DataSources.UserDataSources.Item("Link").Value = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_LnkChMor");
            // A false flag hides AddRows for this opening only. Setting it back to true means the
            // next form shows the button unless a caller clears the flag again.
            if (!isAddRowsButtonVisible)
            {
                form.Items.Item("AddRows").Visible = false;
                isAddRowsButtonVisible = true;
            }

            // MRPData is moved into the model and then cleared, so a later opening without fresh
            // MRP input does not reuse it.
            ScheduleResultModel setMode = new ScheduleResultModel(Mode, form);
            setMode.MRPData = MRPData;
            MRPData = null;
            setMode.IsFromMrp = FromMRP;
            setMode.IsFromSalesOrder = FromSalesOrder;

            setMode.parentOMRPFormID = ParentOrderRecomendationForm;

            setMode.Results = ResultsToLoad;
            setMode.InitAttachedProperies();
            // Marks every loaded order as to be created before the model is pushed to the grid.
            // The U_DflCbMor config value may overwrite this further down.
            UpdateActive(setMode.Results);

            var tabl = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder; ;
            UDFInitializator.InitializeDataTableUserFieldsHeader(tabl, ref form, "9", "DORBEFEN_OMOR");
            // Must follow the user-field column setup on the line above, so the stored positions
            // count the UDF columns and match the final grid layout.
            ColumnIndexes colIndexes = new ColumnIndexes(grd);
            FormDataHolder.SetResource(form.UniqueID, "columnIndexes", colIndexes);
            form.Settings.MatrixUID = "9";
            setMode.ApplyModelOnForm(form);
            setMode.LoadToForm(form);
            FormDataHolder.SetResource(form.UniqueID, "Model", setMode);
            form.Visible = true;
            // Resets the hand-off values so the next opening starts clean.
            ParentOrderRecomendationForm = string.Empty;
            FromMRP = false;
            FromSalesOrder = false;
            foreach (GridColumn col in cols)
                if (col.UniqueID != "Create" && col.UniqueID != "Level")
                    col.TitleObject.Sortable = true;

            (cols.Item("Quantity") as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
            var udfNames = tabl.UDFItems.getUDFNames();
            var dt = grd.DataTable;
            for (int i = 0; i < udfNames.Length; i++)
            {
                // A UDF missing from the data table, or whose grid column is not an
                // EditTextColumn, throws here. The empty catch skips that field and lets the loop
                // go on with the rest.
                try
                {
                    if (dt.Columns.Item(udfNames[i]).Type == BoFieldsType.ft_Quantity || dt.Columns.Item(udfNames[i]).Type == BoFieldsType.ft_Sum)
                        (cols.Item(udfNames[i]) as EditTextColumn).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                }
                catch (Exception) { }
            }

            var defCB = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DflCbMor")?.ToString();
            // A null config value or "Y" keeps the Create flags set by UpdateActive. Any other
            // value, for example "N", is written into the Create cell of every grid row. The
            // freeze keeps the form from redrawing on each row.
            if (defCB != null && defCB != "Y")
            {
                form.Freeze(true);
                var dataTable = grd.DataTable;

                for (int rowIndex = 0; rowIndex < grd.Rows.Count; rowIndex++)
                    dataTable.SetValue("Create", rowIndex, defCB);

                form.Freeze(false);

            }

            // The VisualBtn button is hidden only for the browser client.
            if (ConnectionHolder.Application.ClientType == BoClientType.ct_Browser)
            {
                (form.Items.Item("VisualBtn").Specific as Button).Item.Visible = false;
            }

            // Runs on its own thread, after a 10 ms pause. It first raises each dimension to at
            // least the original XML size, then resizes to one pixel taller and back. For example,
            // a form 300 high with originalXmlHeight 400 goes to 401 and then 400. Any exception,
            // including one thrown while frozen, is swallowed.
            Thread Resize = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    int h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(w, h + 1);
                    form.Resize(w, h);
                    form.Freeze(false);
                }
                catch
                {
                }
            });

            Resize.Start();
        }

        private void PopulateResourceGroups(Form form)
        {
            var grpItem = form.Items.Item("rscGrpCbx");
            var cbItem = (grpItem.Specific as ComboBox);
            // Removes entries from last to first because removing by index shifts later entries
            // down, which would skip items in a forward loop.
            for (int i = cbItem.ValidValues.Count - 1; i >= 0; i--)
            {
                cbItem.ValidValues.Remove(i, BoSearchKey.psk_Index);
            }
            List<Tuple<String, String>> values = GetResourceGroups();
            // A blank entry is added first, ahead of the group codes.
            cbItem.ValidValues.Add("", "");
            foreach (Tuple<String, String> tple in values)
            {
                cbItem.ValidValues.Add(tple.Item1, tple.Item2);
            }
        }

        // Reads every row of @DORBEFEN_ORGR into (code, name) pairs in recordset order. An empty
        // table yields an empty list.
        private List<Tuple<string, string>> GetResourceGroups()
        {
            CTRecordset rs = null;
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_ORGR";
                qm.SetSimpleResultFields("U_RscGrpCode", "U_RscGrpName");
                rs = qm.ExecuteSimpleParameters(string.Empty);
                var result = new System.Collections.Generic.List<Tuple<String, String>>();
                while (!rs.EoF)
                {
                    var code = rs.Fields.Item("U_RscGrpCode").Value;
                    var name = rs.Fields.Item("U_RscGrpName").Value;
                    var tuple = Tuple.Create(code, name);
                    result.Add(tuple);
                    rs.MoveNext();
                }
                return result;
            }
            finally
            {
                // This runs even when the query throws, so rs may not have been assigned.
                if (rs != null) rs.CleanMemory();

            }
        }

        // Makes the schTab folder the active tab.
        private void SelectDefaultFolder(Form form)
        {
            ((form.Items.Item("schTab").Specific) as Folder).Select();
            return;
        }

        // Static state is shared by every instance of this form. FromMRP and FromSalesOrder are
        // reset after every load, and isAddRowsButtonVisible only after a load that hid the
        // button. Title and ScheduleMode are never reset here.
        private static string Title = string.Empty;


        public static bool FromMRP = false;
        public static bool FromSalesOrder = false;
        public static string ScheduleMode = "F";
        private static bool isAddRowsButtonVisible = true;

        // Sets Create to true on each order in rslt.Results, casting each one to
        // ManufacturingOrder.
        private void UpdateActive(ScheduleResults rslt)
        {
            foreach (IManufacturingOrder item in rslt.Results)
                (item as ManufacturingOrder).Create = true;
        }
    }
}
