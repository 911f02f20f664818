/*
 * Prepares a bill-of-materials technology form in the SAP Business One client when it loads.
 * InitializeForm freezes the form and builds an empty bill-of-materials document whose metadata
 * drives user-field setup on the form and on five grids. It then hides distribution-rule columns
 * for inactive dimensions, configures combo and link columns, picture buttons and combo expand
 * types, and resizes and shows the form. SetDistributionRuleControls reads the active dimensions
 * from ODIM and releases the COM objects it acquired when it finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.API.UI.Tools;
using System.Threading;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterialsTechnology
{
    /// <summary>
    /// Binds this initializer to the form type and XML layout given, with the licence types the
    /// attribute requires.
    /// </summary>
    [LoadForm("DORBEFEN_OBOMTech", "UI/Forms/Custom/BillOfMaterialsTechnology/DORBEFEN_BillOfMaterialsTechnologyForm.xml", new[] { "DORBEFEN_81" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForce_Basic)]
    internal class BillOfMaterialsTechnologyForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public BillOfMaterialsTechnologyForm(Application application) : base(application)
        {
        }

        // PostSharp's Log aspect records calls to this method.
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty key and is used only as a source of field
                // metadata for the UDF and distribution-rule initializers below.
                var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType(string.Empty, "DORBEFEN_OBOMCode", "ProcessForce");

                UDFInitializator.InitializeUserFields(bom, ref form);
                // Maps each grid's item UID to the table name that InitializeDataTableUserFields
                // uses for that grid's user fields.
                var datatablematrixes = new Dictionary<string, string>();
                datatablematrixes.Add("OprGrd", "DORBEFEN_BOM12");
                datatablematrixes.Add("OprRscGrd", "DORBEFEN_BOM16");
                datatablematrixes.Add("ResPrpGrd", "DORBEFEN_BOM17");
                datatablematrixes.Add("OperPrpGrd", "DORBEFEN_BOM13");
                datatablematrixes.Add("OBPprpGrp", "DORBEFEN_BOM15");
                UDFInitializator.InitializeDataTableUserFields(bom, ref form, datatablematrixes);

                foreach (var m in datatablematrixes)
                    form.Settings.MatrixUID = m.Key;

                // This runs before InitDistributionRuleColumns, so the columns for inactive
                // dimensions are already hidden when the distribution-rule columns are
                // initialized.
                SetDistributionRuleControls(form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(bom,ref form);

                ((ComboBox)form.Items.Item("OBDirCbx").Specific).Select("I", BoSearchKey.psk_ByValue);
                // The user data sources named for the folder and the routings both start at value
                // 1.
                form.DataSources.UserDataSources.Item("FolderDS").Value = "1";
                form.DataSources.UserDataSources.Item("RoutingsDS").Value = "1";
                try
                {
                    Grid grid;

                    grid = (Grid)form.Items.Item("OprRscGrd").Specific;
                    // Each listed column of the operation-resource grid must be a combo column, or
                    // the cast throws. Each one shows and expands its descriptions instead of its
                    // codes.
                    var cboxlst = new[] { "U_RunRate", "U_SetupRate", "U_QueueRate", "U_StockRate", "U_IssueType" ,"U_RscType"};
                    foreach (var cbox in cboxlst)
                    {
                        ComboBoxColumn setupRateCode = (ComboBoxColumn)grid.Columns.Item(cbox);
                        setupRateCode.DisplayType = BoComboDisplayType.cdt_Description;
                        setupRateCode.ExpandType = BoExpandType.et_DescriptionOnly;

                    }
                    // The three property grids share a U_PrpConType combo column, and each gets
                    // the same description-only display.
                    var cboxlst2 = new[] { "OperPrpGrd", "ResPrpGrd", "OBPprpGrp" };
                    // Setting a linked object type on an edit column gives it a link arrow. The
                    // same type is set on the code and name columns of several grids below.
                    grid = (Grid)form.Items.Item("OprGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_OprCode")).LinkedObjectType = "4";
                    ((EditTextColumn)grid.Columns.Item("OperationName")).LinkedObjectType = "4";
                    foreach (var cbox2 in cboxlst2)
                    {
                        grid = (Grid)form.Items.Item(cbox2).Specific;
                        ComboBoxColumn setupRateCode = (ComboBoxColumn)grid.Columns.Item("U_PrpConType");
                        setupRateCode.DisplayType = BoComboDisplayType.cdt_Description;
                        setupRateCode.ExpandType = BoExpandType.et_DescriptionOnly;

                    }

                    grid = (Grid)form.Items.Item("OprRscGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_RscCode")).LinkedObjectType = "4";
                    ((EditTextColumn)grid.Columns.Item("U_MachineCode")).LinkedObjectType = "4";
                    ((EditTextColumn)grid.Columns.Item("RresourceName")).LinkedObjectType = "4";

                    grid = (Grid)form.Items.Item("OperPrpGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_PrpCode")).LinkedObjectType = "4";
                    grid = (Grid)form.Items.Item("ResPrpGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_PrpCode")).LinkedObjectType = "4";
                    grid = (Grid)form.Items.Item("OBPprpGrp").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_PrpCode")).LinkedObjectType = "4";

                    grid = (Grid)form.Items.Item("OBInptGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_ItemCode")).LinkedObjectType = "4";
                    ((EditTextColumn)grid.Columns.Item("ItemName")).LinkedObjectType = "4";

                    grid = (Grid)form.Items.Item("OBOutGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_ItemCode")).LinkedObjectType = "4";
                    ((EditTextColumn)grid.Columns.Item("ItemName")).LinkedObjectType = "4";

                    grid = (Grid)form.Items.Item("OBSelInGrd").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_ItemCode")).LinkedObjectType = "4";

                    grid = (Grid)form.Items.Item("OBSelOutGr").Specific;
                    ((EditTextColumn)grid.Columns.Item("U_ItemCode")).LinkedObjectType = "4";

                    // The images are resolved against the process's current directory, so the
                    // bitmaps must exist under UI\Images there.
                    var padd = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
                    var pdel = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");
                    var pItem = (PictureBox)form.Items.Item("AddInPct").Specific;
                    pItem.Picture = padd;
                    pItem = (PictureBox)form.Items.Item("AddOutPct").Specific;
                    pItem.Picture = padd;
                    pItem = (PictureBox)form.Items.Item("DelInPct").Specific;
                    pItem.Picture = pdel;
                    pItem = (PictureBox)form.Items.Item("DelOutPct").Specific;
                    pItem.Picture = pdel;

                    // Applies the shared expand-type setting to each combo box listed, by item
                    // UID.
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "13");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "operRPCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "resRPCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "rtgRPCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "operOPCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "rtgOPCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "rtgInCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "rtgOBCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "OBDirCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "OBItmCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "OBPoprCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "oprOBCbx");
                    CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "rtgOBPCbx");

                    // These four item grids hold an item-type column, but some grids name it
                    // ItemType and others U_ItemType.
                    var ItemTypeGridNames = new[] {
                        "OBSelInGrd" ,
                        "OBSelOutGr" ,
                        "OBInptGrd" ,
                        "OBOutGrd"
                    };

                    foreach (var itemTypeGridName in ItemTypeGridNames)
                    {
                        grid = (Grid)form.Items.Item(itemTypeGridName).Specific;
                        // The plain ItemType name is tried first and any exception falls back to
                        // U_ItemType. If neither column exists, the second lookup throws out of
                        // the loop.
                        try
                        {
                            ComboBoxColumn colItemType = (ComboBoxColumn)grid.Columns.Item("ItemType");
                            colItemType.DisplayType = BoComboDisplayType.cdt_Description;
                            colItemType.ExpandType = BoExpandType.et_DescriptionOnly;
                        }
                        catch
                        {
                            ComboBoxColumn colItemType = (ComboBoxColumn)grid.Columns.Item("U_ItemType");
                            colItemType.DisplayType = BoComboDisplayType.cdt_Description;
                            colItemType.ExpandType = BoExpandType.et_DescriptionOnly;
                        }

                    }

                    // Only a form that is not maximized is passed to the resizer registered for
                    // this form type, which lays out the form from its loaded state.
                    if (form.State != BoFormStateEnum.fs_Maximized)
                        ((CylaLia.Core.UI.Events.ApplicationItemEvent)(CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx))).formresizer.UpdateFromOnLoad(form);

                    Thread.Sleep(10);

                    // This second freeze is released at the next Freeze(false). The freeze taken
                    // at the start is released just before the method returns.
                    form.Freeze(true);

                    // Keeps the form at least as large as the XML layout. For example, a height of
                    // 400 against an original 500 resizes to 500, while a width of 900 against an
                    // original 800 stays at 900.
                    var h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    var w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(w, h);

                    form.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Rethrows with the same message and keeps the original as the inner
                    // exception. Because the later lines are skipped, the form then stays frozen
                    // and is not made visible.
                    throw new Exception(ex.Message, ex);
                }

                form.Visible = true;
                form.Freeze(false);
            }
            catch
            {
                // Passes any failure to the caller unchanged.
                throw;
            }
        }

        // Hides each distribution-rule column of the operation-resource grid whose dimension is
        // not active in the company database.
        private void SetDistributionRuleControls(Form form)
        {
            // Dimension codes 1 to 5 map to the five distribution-rule columns, and only these
            // codes are checked.
            Dictionary<int, string> ocrControlsRelation = new Dictionary<int, string>()
            {
                {1,"U_OcrCode" },
                {2,"U_OcrCode2" },
                {3,"U_OcrCode3" },
                {4,"U_OcrCode4" },
                {5,"U_OcrCode5" },
            };

            Form _form = form;
            var items = _form.Items;
            var oprRscGrdItem = items.Item("OprRscGrd");
            var oprRscGrdSpecific = oprRscGrdItem.Specific as Grid;
            var columns = oprRscGrdSpecific.Columns;
            List<int> activeDimCodes = new List<int>();
            // Builds a simple query that reads DimCode from ODIM, with Y passed as the value for
            // the DimActive condition.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "ODIM";
            queryManager.SetSimpleResultFields(new[] { "DimCode" });
            queryManager.SetSimpleWhereFields(new[] { "DimActive" });
            using (var dtDistributionRule = queryManager.ExecuteSimpleParameters(string.Empty, "Y"))
            {
                // Walks the record set by its count and advances with MoveNext after reading each
                // row, so each active dimension code is collected once.
                for (var i = 0; i < dtDistributionRule.RecordCount; i++)
                {
                    int dimCode = dtDistributionRule.Fields.Item("DimCode").Value;
                    activeDimCodes.Add(dimCode);
                    dtDistributionRule.MoveNext();
                }
            }
            try
            {
                foreach (var ocr in ocrControlsRelation)
                {
                    // A column stays visible only if its dimension code was returned. For example,
                    // with active codes {1, 3}, U_OcrCode and U_OcrCode3 show and the other three
                    // are hidden.
                    columns.Item(ocr.Value).Visible = activeDimCodes.Contains(ocr.Key);
                }
            }
            finally
            {
                // The finally block releases the COM wrappers in reverse order of acquisition,
                // even when a column lookup throws.
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(oprRscGrdSpecific);
                Memory.ReleaseComObject(oprRscGrdItem);
                Memory.ReleaseComObject(items);
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists(){}
        }
    }
}
