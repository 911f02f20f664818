/*
 * Opens the manufacturing-order scheduling results form: a caller fills the static fields, then
 * InitializeForm copies them into the form's user data sources and a ScheduleResultModel, and
 * resets most of them so the next opening starts clean. The model and a ColumnIndexes map of grid
 * column positions are stored in FormDataHolder under the form's UniqueID, where other handlers
 * can look them up. Values from @DORBEFEN_CONFIG set the link option and the default Create flag
 * of each row. A resource-group combo box is filled from @DORBEFEN_ORGR, and a short-lived thread
 * then forces a resize so the form lays itself out again.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using System;
using System.Threading;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools.Grid;
using CylaLia.ProcessForce.Database.Query;
using CylaLia.ProcessForce.UI.Forms.Custom.EditScheduleModel;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.CapacityCalendarControl.Solid;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.Tools.Schedule;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.DI.Database;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm("DORBEFEN_MORSEMRESH", "UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResults.xml", new[] {                   "DORBEFEN_MORSEMRESH"}
        , RequiredLicenceType.ScheduleProductionNew, RequiredLicenceType.Scheduling)]

    public partial class MORScheduleResultsForm : AbstractFormInitializer
    {
        // Static inputs that the opener sets before the form loads. Title, MRPData, FromMRP,
        // FromSalesOrder, ParentOrderRecomendationForm and isAddRowsButtonVisible are reset in
        // InitializeForm after use. ScheduleMode and LockSemiQuantity keep their values for later
        // openings.
        public static string Title { get; set; } = string.Empty;
        public static bool FromMRP = false;
        public static bool FromSalesOrder = false;
        // Copied into the SchMtd user data source only when non-empty; an empty string leaves that
        // source as loaded.
        public static string ScheduleMode = "F";
        public static string ParentOrderRecomendationForm;
        internal static List<CylaLia.ProcessForce.Tools.Validators.OrderData> MRPData;
        public static bool isAddRowsButtonVisible = true;
        public static bool LockSemiQuantity = true;

        public partial class ColumnIndexes
        {
            /// <summary>
            /// Maps grid column unique IDs to one-based positions, the loop index plus one; for
            /// example a Quantity column at index 3 gives QtyColumnIndex 4. Columns with other IDs
            /// are skipped, and a field whose column is absent is not assigned here.
            /// </summary>
            public ColumnIndexes(Grid grd)
            {
                GridColumns GridColumns = grd.Columns;
                int cnt = GridColumns.Count;
                for (int i = 0; i < cnt; i++)
                {
                    switch (GridColumns.Item(i).UniqueID)
                    {
                        case "Routing":
                            Routing = i + 1;
                            break;
                        case "Series":
                            series = i + 1;
                            break;
                        case "SchDate":
                            PlandedDate = i + 1;
                            break;
                        case "Quantity":
                            QtyColumnIndex = i + 1;
                            break;
                        case "SchTime":
                            PlandedEndTime = i + 1;
                            break;
                        case "Direction":
                            Direction = i + 1;
                            break;
                        case "ReqDate":
                            RequiredDate = i + 1;
                            break;
                        case "ReqTime":
                            RequiredTime = i + 1;
                            break;
                        case "DelDate":
                            DeliveryDate = i + 1;
                            break;
                        case "DelTime":
                            DeliveryTime = i + 1;
                            break;
                        case "OrgDelDaT":
                            OrgDelDaT = i + 1;
                            break;
                        case "RecStDat":
                            RecommendedStartDate = i + 1;
                            break;
                        case "RecStTim":
                            RecommendedStartTime = i + 1;
                            break;
                        case "RecEnDat":
                            RecommendedEndDate = i + 1;
                            break;
                        case "RecEnTim":
                            RecommendedEndTime = i + 1;
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        public MORScheduleResultsForm(Application app) : base(app) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Form FormMixtureDefinition = form;
            FormMixtureDefinition.DataSources.UserDataSources.Item("period").Value = "1";   // radio button
            FormMixtureDefinition.DataSources.UserDataSources.Item("FolderDS").Value = "1";
            SelectDefaultFolder(FormMixtureDefinition);
            PopulateResourceGroups(FormMixtureDefinition);
            // Both option buttons are bound to the rscOrGrp data source with opposite on-values:
            // 'Y' selects byGrpOpt and 'N' selects byRscOpt. GroupWith makes the two buttons
            // mutually exclusive.
            OptionBtn optionResource = (OptionBtn)FormMixtureDefinition.Items.Item("byGrpOpt").Specific;
            optionResource.ValOff = "N";
            optionResource.ValOn = "Y";
            optionResource.DataBind.SetBound(true, "", "rscOrGrp");
            optionResource.GroupWith("byRscOpt");

            OptionBtn optionResourceGroup = (OptionBtn)FormMixtureDefinition.Items.Item("byRscOpt").Specific;
            optionResourceGroup.ValOff = "Y";
            optionResourceGroup.ValOn = "N";
            optionResourceGroup.DataBind.SetBound(true, "", "rscOrGrp");

            // A title supplied by the caller is used once and then cleared, so the next opening
            // keeps the form's own title.
            if (!string.IsNullOrEmpty(MORScheduleResultsForm.Title))
            {
                FormMixtureDefinition.Title = MORScheduleResultsForm.Title;
                MORScheduleResultsForm.Title = string.Empty;
            }



            Grid grd = (Grid)FormMixtureDefinition.Items.Item("9").Specific;
            grd.CommonSetting.EnableArrowKey = true;
            ((Grid)FormMixtureDefinition.Items.Item("loadGrid").Specific).CommonSetting.EnableArrowKey = true;
            UITools.SetExpandTypeToCombobox(FormMixtureDefinition, "perioCbx");
            GridColumns GridColumns = grd.Columns;

            ((ComboBoxColumn)GridColumns.Item("Direction")).DisplayType = BoComboDisplayType.cdt_Description;
            ((ComboBoxColumn)GridColumns.Item("Direction")).ExpandType = BoExpandType.et_DescriptionOnly;
            ((ComboBoxColumn)GridColumns.Item("Status")).DisplayType = BoComboDisplayType.cdt_Description;

            ((ComboBoxColumn)GridColumns.Item("Series")).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_View);
            ((ComboBoxColumn)GridColumns.Item("Series")).DisplayType = BoComboDisplayType.cdt_Description;

            if (!string.IsNullOrEmpty(ScheduleMode))
            {
                FormMixtureDefinition.DataSources.UserDataSources.Item("SchMtd").Value = ScheduleMode;
            }

            // Converts the static flag into the 'Y'/'N' value stored in the LockQty data source.
            FormMixtureDefinition.DataSources.UserDataSources.Item("LockQty").Value = LockSemiQuantity== true ? "Y" :"N";

            // The link option is read from the U_LnkChMor column of the configuration table.
            FormMixtureDefinition.DataSources.UserDataSources.Item("Link").Value =
                QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG","U_LnkChMor" );
                
            // Hiding the button is a one-time request; the flag goes back to true, so later
            // openings show the button again.
            if (!isAddRowsButtonVisible)
            {
                FormMixtureDefinition.Items.Item("AddRows").Visible = false;
                isAddRowsButtonVisible = true;
            }

            ScheduleResultModel model = new ScheduleResultModel(Mode, FormMixtureDefinition, LockSemiQuantity);

            // The MRP data is handed to the model and the static reference is cleared, so the next
            // opening does not reuse it.
            model.MRPData = MRPData;
            MRPData = null;
            model.IsFromMrp = FromMRP;
            model.IsFromSalesOrder = FromSalesOrder;

            model.parentOMRPFormID = ParentOrderRecomendationForm;
            model.Results = ResultsToLoad;

            model.InitAttachedProperies();
            // Marks every loaded order for creation before the grid is filled; the U_DflCbMor
            // setting further down may override the Create column.
            UpdateActive(model.Results);
            var mor = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omt_ManufacturingOrder) as IManufacturingOrder;
            CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.
                InitializeDataTableUserFieldsHeader(mor, ref FormMixtureDefinition, "9", "DORBEFEN_OMOR");
            // Built after the UDF columns are set up, so the positions match the grid at this
            // point. The map is stored under the form's UniqueID for handlers that need column
            // positions.
            ColumnIndexes columnIndexes = new ColumnIndexes(grd);
            
            CylaLia.Core.UI.Tools.FormDataHolder.SetResource(FormMixtureDefinition.UniqueID, "columnIndexes", columnIndexes);

            FormMixtureDefinition.Settings.MatrixUID = "9";
            model.ApplyModelOnForm(FormMixtureDefinition);
            model.LoadToForm(FormMixtureDefinition);
            FormDataHolder.SetResource(FormMixtureDefinition.UniqueID, "Model", model);
            FormMixtureDefinition.Visible = true;

            // Reset only after the model has copied these values.
            ParentOrderRecomendationForm = string.Empty;
            FromMRP = false;
            FromSalesOrder = false;
            foreach (GridColumn item in GridColumns)
            {
                // Every column except Create and Level gets a sortable title.
                if (item.UniqueID != "Create" && item.UniqueID != "Level")
                    item.TitleObject.Sortable = true;
            }

            //Set Sumation
            ((EditTextColumn)GridColumns.Item("Quantity")).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
            // Turns on automatic totals for UDF columns of quantity or sum type. A UDF whose
            // column lookup or cast fails is skipped by the empty catch.
            var udfNames = mor.UDFItems.getUDFNames();
            DataTable tableControler = grd.DataTable;
            for (int i = 0; i < udfNames.Length; i++)
            {
                try
                {
                    BoFieldsType columnUDFType = tableControler.Columns.Item(udfNames[i]).Type;
                    if (columnUDFType == BoFieldsType.ft_Quantity || columnUDFType == BoFieldsType.ft_Sum)
                        ((EditTextColumn)GridColumns.Item(udfNames[i])).ColumnSetting.SumType = BoColumnSumType.bst_Auto;
                }
                catch (Exception ex) { };
            }

            // Ok and item 11 are disabled when the user lacks permission on DORBEFEN_OMOR.
            CylaLia.ProcessForce.API.UI.Tools.FormTools.DisableControlsIfHaventPermission(FormMixtureDefinition, new[] { "Ok", "11", }, "DORBEFEN_OMOR",
               BoAutoManagedAttr.ama_Editable);

            // When this setting is present and not 'Y', its value overwrites Create on every row;
            // for example 'N' unticks all the orders that UpdateActive marked. A null value or 'Y'
            // keeps the model's values. Freezing the form avoids a repaint for each row.
            string confgSet = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflCbMor");
            if (confgSet != null && confgSet !=  "Y")
            {
                FormMixtureDefinition.Freeze(true);
                DataTable dt = grd.DataTable;
                for (int i = 0; i < grd.Rows.Count; i++)
                {
                    dt.SetValue("Create", i, confgSet);
                }
                FormMixtureDefinition.Freeze(false);
            }

            // The VisualBtn button is hidden in the browser client.
            if (CylaLia.Core.Connection.ConnectionHolder.Application.ClientType == BoClientType.ct_Browser)
            {
                ((Button)FormMixtureDefinition.Items.Item("VisualBtn").Specific).Item.Visible = false;
            }

            // After a 10 ms delay, a background thread resizes the form to at least
            // originalXmlHeight by originalXmlWidth, first one pixel taller and then back, which
            // makes the form lay itself out again. Any exception is ignored. Example: a form 300
            // high with an original height of 400 becomes 401 high, then 400.
            new Thread(() =>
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
			    catch { }
		    }).Start();
        }

        private void PopulateResourceGroups(Form form)
        {
            SAPbouiCOM.Item item = form.Items.Item("rscGrpCbx");
            SAPbouiCOM.ComboBox comboBox = (SAPbouiCOM.ComboBox)item.Specific;
            // Removes existing entries from the last index down, so each remaining index stays
            // valid while removing. A blank entry is then added before the groups so that no group
            // can be chosen.
            for (int i = comboBox.ValidValues.Count - 1; i >= 0; i--)
            {
                comboBox.ValidValues.Remove(i, BoSearchKey.psk_Index);
            }
            List<Tuple<string, string>> resourceGroupList = GetResourceGroups();
            comboBox.ValidValues.Add("", "");
            foreach (var valueItem in resourceGroupList)
            {
                comboBox.ValidValues.Add(valueItem.Item1, valueItem.Item2);
            }
        }

        private List<Tuple<string, string>> GetResourceGroups()
        {
            // Returns code/name pairs from @DORBEFEN_ORGR in recordset order, or an empty list
            // when the table has no rows. The recordset is cleaned in finally, even when the query
            // fails.
            CTRecordset rst = null;
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORGR";
                queryManager.SetSimpleResultFields("U_RscGrpCode", "U_RscGrpName");

                rst = queryManager.ExecuteSimpleParameters(string.Empty);
                List<Tuple<string, string>> result = new List<Tuple<string, string>>();

                while (!rst.EoF)
                {
                    var code = rst.Fields.Item("U_RscGrpCode").Value;
                    var name = rst.Fields.Item("U_RscGrpName").Value;

                    var valueItem = Tuple.Create(code, name);
                    result.Add(valueItem);
                    rst.MoveNext();
                }
                return result;
            }
            finally
            {
                rst?.CleanMemory();
            }
        }

        // The form opens on the schTab folder.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            Folder folder = (Folder)form.Items.Item("schTab").Specific;
            folder.Select();
        }

        // Each result is cast to the concrete ManufacturingOrder, so a result of any other
        // IManufacturingOrder type would throw.
        private void UpdateActive(API.Scheduling.ScheduleResults rslt)
        {
            foreach (IManufacturingOrder mor in rslt.Results)
                ((API.Documents.ManufacturingOrder.ManufacturingOrder)mor).Create = true;
        }
    }
}
