/*
 * Sets up an SAP Business One form for choosing batches for pick order lines, with grids for
 * items, batches, bin batches and selected batches. The base class calls InitializeForm on the
 * frozen form. It sets arrow images and combo columns, adds batch user-defined fields as columns,
 * and points form settings at the batch grid. A background thread then resizes the form to at
 * least its XML size. GetFieldType and GetSize convert each field's database type into a data
 * table column type and size.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches
{
    /// <summary>
    /// Form initializer for the pick order batch selector; the work is in the InitializeForm
    /// override.
    /// </summary>
    class PickOrderBatchSelectorForm : AbstractFormInitializer
    {
        /// <summary>
        /// Hands the SAP UI application object to AbstractFormInitializer; no state of its own is
        /// set.
        /// </summary>
        public PickOrderBatchSelectorForm(SAPbouiCOM.Application application) : base(application)
        { }
        /// <summary>
        /// The nested classes here and below are empty, so InitializeForm uses literal item, column
        /// and data table IDs such as "grdBatches" and "dtBinBat".
        /// </summary>
        public class Controls
        {
            public class grdItems
            {

            }
            public class grdBatchesToChooseFromClass
            {

            }
            public class grdBatchesToChooseFromBinClass
            {

            }
            public class grdSelectedBatchesClass
            {

            }
        }

        public class DataSources
        {
            public class DataTables
            {
                public class dtPickItms
                {
                    public class ColumnNames
                    {
                    }
                }
                public class dtBatches
                {
                    public class ColumnNames
                    {
                    }
                }
                public class dtBinBatches
                {
                    public class ColumnNames
                    {
                    }
                }
                public class dtSelBtn
                {
                    public class ColumnNames
                    {
                    }
                }
                public class dtSelBtnT
                {
                    public class ColumnNames
                    {
                    }
                }
            }
            public class DbDataSources
            {

            }
            public class UserDataSources
            {
            }
        }
        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }
        /// <summary>
        /// Freezes the form, then configures all four grids. Every step sits in one try so that any
        /// COM or lookup failure becomes a status bar error instead of an exception.
        /// </summary>
        public override void InitializeForm(SAPbouiCOM.Form form )
        {
            try
            {
                form.Freeze(true);
                // The variable names are swapped relative to use: btnCpyRght shows right.bmp and
                // btnCpyLeft shows left.bmp, both resolved against the current working directory.
                string resource = Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");
                string destination = Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                (form.Items.Item("btnCpyRght").Specific as SAPbouiCOM.PictureBox).Picture = destination;
                (form.Items.Item("btnCpyLeft").Specific as SAPbouiCOM.PictureBox).Picture = resource;

                var fItms = form.Items;
                // Each Item wrapper is released once its Grid has been taken from Specific; the
                // Grid references stay in use for the rest of the method.
                SAPbouiCOM.Item grdItmsItem = fItms.Item("grdItms");
                SAPbouiCOM.Grid grdItmsGrid = (grdItmsItem.Specific as SAPbouiCOM.Grid);
                Marshal.ReleaseComObject(grdItmsItem);
                SAPbouiCOM.Item grdBatchesItem = fItms.Item("grdBatches");
                SAPbouiCOM.Grid grdBatchesGrid = (grdBatchesItem.Specific as SAPbouiCOM.Grid);
                Marshal.ReleaseComObject(grdBatchesItem);
                SAPbouiCOM.Item grdBinBatchesItem = fItms.Item("grdBtch");
                SAPbouiCOM.Grid grdBinBatches = (grdBinBatchesItem.Specific as SAPbouiCOM.Grid);
                Marshal.ReleaseComObject(grdBinBatchesItem);
                SAPbouiCOM.Item grdSelBatchesItem = fItms.Item("grdSelBtn");
                SAPbouiCOM.Grid grdSelBatches = (grdSelBatchesItem.Specific as SAPbouiCOM.Grid);
                Marshal.ReleaseComObject(grdSelBatchesItem);
                // The Status combo columns in the batch, bin batch and selected batch grids show
                // descriptions and get an empty value/description pair, so a row with no status
                // still has a matching entry.
                SAPbouiCOM.ComboBoxColumn grdBatches_BatchAttributeState = (grdBatchesGrid.Columns.Item("Status") as SAPbouiCOM.ComboBoxColumn);
                grdBatches_BatchAttributeState.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                grdBatches_BatchAttributeState.ValidValues.Add("", "");
                SAPbouiCOM.ComboBoxColumn grdSelBatches_BatchAttributeState = (grdSelBatches.Columns.Item("Status") as SAPbouiCOM.ComboBoxColumn);
                grdSelBatches_BatchAttributeState.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                grdSelBatches_BatchAttributeState.ValidValues.Add("", "");

                // The auto-select button shows descriptions only, and ReloadAutoSelectButton fills
                // its choices.
                SAPbouiCOM.ButtonCombo btnAutoSelect = (form.Items.Item("AutoSelect").Specific as SAPbouiCOM.ButtonCombo);
                btnAutoSelect.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                PickOrderBatchSelectorEventHandler.ReloadAutoSelectButton(btnAutoSelect, true);
                SAPbouiCOM.ComboBoxColumn grdBinBatches_BatchAttributeState = (grdBinBatches.Columns.Item("Status") as SAPbouiCOM.ComboBoxColumn);
                grdBinBatches_BatchAttributeState.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                grdBinBatches_BatchAttributeState.ValidValues.Add("", "");

                // Adds link arrows to key columns, passing object type strings exactly as given.
                // The batch grids reuse "106" for both Batch and SysNum.
                UITools.AddYellowArrowToGrid(grdItmsGrid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(grdItmsGrid, "WhsCode", "64");

                UITools.AddYellowArrowToGrid(grdBatchesGrid, "Batch", "106");
                UITools.AddYellowArrowToGrid(grdBatchesGrid, "SysNum", "106");
                UITools.AddYellowArrowToGrid(grdBinBatches, "Batch", "106");
                UITools.AddYellowArrowToGrid(grdBinBatches, "SysNum", "106");
                UITools.AddYellowArrowToGrid(grdBinBatches, "BinCode", "4");
                (grdBatchesGrid.Columns.Item("BatchQty") as SAPbouiCOM.EditTextColumn).ColumnSetting.SumType = SAPbouiCOM.BoColumnSumType.bst_Auto;
                (grdBinBatches.Columns.Item("BatchQty") as SAPbouiCOM.EditTextColumn).ColumnSetting.SumType = SAPbouiCOM.BoColumnSumType.bst_Auto;
                (grdSelBatches.Columns.Item("BatchQty") as SAPbouiCOM.EditTextColumn).ColumnSetting.SumType = SAPbouiCOM.BoColumnSumType.bst_Auto;

                // BatchQty in the three batch grids is set, just above, to show an automatic
                // column total.
                UITools.AddYellowArrowToGrid(grdSelBatches, "Batch", "106");
                UITools.AddYellowArrowToGrid(grdSelBatches, "BinAlloc", "4");
                UITools.AddYellowArrowToGrid(grdSelBatches, "BinCode", "4");

                // Reads user-defined fields of the OBTN table, passing "ExpiryTime" as the third
                // argument. The loop below mirrors every returned field into the batch, bin batch
                // and selected batch grids.
                List<ICustomField> customFields = UDFTools.GetUDFFromSystemTable(string.Empty, "OBTN", new[] { "ExpiryTime" });
                SAPbouiCOM.DataTable dtBatches = form.DataSources.DataTables.Item("dtBatches");
                SAPbouiCOM.DataTable dtBinBatches = form.DataSources.DataTables.Item("dtBinBat");
                SAPbouiCOM.DataTable dtSelBtn = form.DataSources.DataTables.Item("dtSelBtn");

                // For each field, the column is added to the data table first and then read back
                // from the bound grid by the same name. The grid column can only be captioned and
                // locked after the data table has it.
                foreach (ICustomField customField in customFields)
                {
                    // Only dtBatches gets the size from GetSize. The bin and selected tables below
                    // always use 254, whatever the field type.
                    dtBatches.Columns.Add(customField.GetName(), GetFieldType(customField), GetSize(customField));
                    SAPbouiCOM.GridColumn gridColumn = grdBatchesGrid.Columns.Item(customField.GetName());
                    gridColumn.TitleObject.Caption = customField.GetDescription();
                    gridColumn.Description = customField.GetDescription();
                    gridColumn.Editable = false;
                    dtBinBatches.Columns.Add(customField.GetName(), GetFieldType(customField), 254);
                    SAPbouiCOM.GridColumn gridColumnBin = grdBinBatches.Columns.Item(customField.GetName());
                    gridColumnBin.TitleObject.Caption = customField.GetDescription();
                    gridColumnBin.Description = customField.GetDescription();
                    gridColumnBin.Editable = false;

                    dtSelBtn.Columns.Add(customField.GetName(), GetFieldType(customField), 254);
                    SAPbouiCOM.GridColumn gridColumnSelBin = grdSelBatches.Columns.Item(customField.GetName());
                    gridColumnSelBin.TitleObject.Caption = customField.GetDescription();
                    gridColumnSelBin.Description = customField.GetDescription();
                    gridColumnSelBin.Editable = false;
                    // Fields with valid values become combo columns in all three grids.
                    if (customField.ValidValuesMD.Count > 0)
                    {
                        gridColumn.Type = SAPbouiCOM.BoGridColumnType.gct_ComboBox;
                        gridColumnBin.Type = SAPbouiCOM.BoGridColumnType.gct_ComboBox;
                        gridColumnSelBin.Type = SAPbouiCOM.BoGridColumnType.gct_ComboBox;
                        // Columns.Item is called again after Type is changed, so the as-cast gets
                        // a ComboBoxColumn.
                        SAPbouiCOM.ComboBoxColumn customComboColumn = (grdBatchesGrid.Columns.Item(customField.GetName()) as SAPbouiCOM.ComboBoxColumn);
                        SAPbouiCOM.ComboBoxColumn customComboColumnBin = (grdBinBatches.Columns.Item(customField.GetName()) as SAPbouiCOM.ComboBoxColumn);
                        SAPbouiCOM.ComboBoxColumn customComboColumnSelBin = (grdSelBatches.Columns.Item(customField.GetName()) as SAPbouiCOM.ComboBoxColumn);
                        customComboColumn.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                        customComboColumnBin.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                        customComboColumnSelBin.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                        customComboColumn.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                        customComboColumnBin.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                        customComboColumnSelBin.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                        // Each key/value pair is added to all three combos in the same order, so
                        // the three grids offer the same list. An empty pair is appended last for
                        // rows with no value.
                        foreach (var item in customField.ValidValuesMD)
                        {
                            customComboColumn.ValidValues.Add(item.Key, item.Value);
                            customComboColumnBin.ValidValues.Add(item.Key, item.Value);
                            customComboColumnSelBin.ValidValues.Add(item.Key, item.Value);
                        }
                        customComboColumn.ValidValues.Add("", "");
                        customComboColumnBin.ValidValues.Add("", "");
                        customComboColumnSelBin.ValidValues.Add("", "");
                    }
                }

                // Form settings, such as column layout, act on the batch grid.
                form.Settings.MatrixUID = "grdBatches";
                Marshal.ReleaseComObject(grdItmsGrid);
                Marshal.ReleaseComObject(fItms);

                // Pane level 0 sets which pane-bound items show first.
                form.PaneLevel = 0;

                // Resets the shared context menu flag for this newly loaded form, then has the
                // resizer registered for this form type read the form's loaded layout.
                FormSettingsHolder.IsContextMenuInitialized = false;
                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // The lambda captures formr, and the form is resized on a separate thread after a
                // 10 ms pause, so it runs after InitializeForm returns.
                var formr = form;
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        formr.Freeze(true);
                        // Each side is clamped to at least its XML size. For example, a height of
                        // 300 with originalXmlHeight 400 becomes 400, while a width of 900 with
                        // originalXmlWidth 700 stays 900.
                        int h = formr.Height < originalXmlHeight ? originalXmlHeight : formr.Height;
                        int w = formr.Width < originalXmlWidth ? originalXmlWidth : formr.Width;
                        formr.Resize(w, h);
                        formr.Freeze(false);
                    }
                    catch { try { formr.Freeze(false); } catch { } }
                }).Start();
            }
            catch (Exception ex)
            {
                // Shows a localized error keyed by this resource name with the exception message,
                // and records it in the shared exception handler. The method does not rethrow.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, isError: true, exception: ex);
            }
        }

        /// <summary>
        /// Column size for dtBatches. Dates get 8 and memo fields get 0. Every other type,
        /// including unknown ones, uses the field's edit size; for example, an alpha field with
        /// edit size 50 gives 50.
        /// </summary>
        private static int GetSize(ICustomField field)
        {
            // field.GetType() here is ICustomField's own method returning a database field type,
            // as the case labels show, not the CLR Object.GetType.
            switch (field.GetType())
            {
                case SAPbobsCOM.BoFieldTypes.db_Alpha:
                    return field.GetEditSize();
                case SAPbobsCOM.BoFieldTypes.db_Date:
                    return 8;
                case SAPbobsCOM.BoFieldTypes.db_Float:
                    return field.GetEditSize();
                case SAPbobsCOM.BoFieldTypes.db_Memo:
                    return 0;
                case SAPbobsCOM.BoFieldTypes.db_Numeric:
                    return field.GetEditSize();
                default:
                    return field.GetEditSize();
            }
        }

        /// <summary>
        /// Maps a database field type and subtype to a UI data table column type. Any unlisted
        /// combination falls back to alphanumeric.
        /// </summary>
        private static SAPbouiCOM.BoFieldsType GetFieldType(ICustomField field)
        {
            switch (field.GetType())
            {
                case SAPbobsCOM.BoFieldTypes.db_Alpha:
                    return SAPbouiCOM.BoFieldsType.ft_AlphaNumeric;

                case SAPbobsCOM.BoFieldTypes.db_Date:
                    // Date fields with the time subtype become short numbers, because a time value
                    // does not fit a date column. Other dates stay dates.
                    if (field.GetSubType() == SAPbobsCOM.BoFldSubTypes.st_Time)
                        return SAPbouiCOM.BoFieldsType.ft_ShortNumber;
                    return SAPbouiCOM.BoFieldsType.ft_Date;

                case SAPbobsCOM.BoFieldTypes.db_Float:
                    // Float subtypes with a UI counterpart (measure, percent, price, quantity,
                    // rate, sum) keep it. None, phone, address, link, image and time floats are
                    // stored as alphanumeric.
                    switch (field.GetSubType())
                    {
                        case SAPbobsCOM.BoFldSubTypes.st_None:
                        case SAPbobsCOM.BoFldSubTypes.st_Phone:
                        case SAPbobsCOM.BoFldSubTypes.st_Address:
                        case SAPbobsCOM.BoFldSubTypes.st_Link:
                        case SAPbobsCOM.BoFldSubTypes.st_Image:
                        case SAPbobsCOM.BoFldSubTypes.st_Time:
                            return SAPbouiCOM.BoFieldsType.ft_AlphaNumeric;

                        case SAPbobsCOM.BoFldSubTypes.st_Measurement:
                            return SAPbouiCOM.BoFieldsType.ft_Measure;

                        case SAPbobsCOM.BoFldSubTypes.st_Percentage:
                            return SAPbouiCOM.BoFieldsType.ft_Percent;

                        case SAPbobsCOM.BoFldSubTypes.st_Price:
                            return SAPbouiCOM.BoFieldsType.ft_Price;

                        case SAPbobsCOM.BoFldSubTypes.st_Quantity:
                            return SAPbouiCOM.BoFieldsType.ft_Quantity;

                        case SAPbobsCOM.BoFldSubTypes.st_Rate:
                            return SAPbouiCOM.BoFieldsType.ft_Rate;

                        case SAPbobsCOM.BoFldSubTypes.st_Sum:
                            return SAPbouiCOM.BoFieldsType.ft_Sum;

                        default:
                            return SAPbouiCOM.BoFieldsType.ft_AlphaNumeric;
                    }

                // Memo fields map to text, which matches GetSize returning 0 for them.
                case SAPbobsCOM.BoFieldTypes.db_Memo:
                    return SAPbouiCOM.BoFieldsType.ft_Text;

                // Numeric fields follow the same rule as dates: the time subtype gives a short
                // number, and anything else an integer.
                case SAPbobsCOM.BoFieldTypes.db_Numeric:
                    if (field.GetSubType() == SAPbobsCOM.BoFldSubTypes.st_Time)
                        return SAPbouiCOM.BoFieldsType.ft_ShortNumber;
                    return SAPbouiCOM.BoFieldsType.ft_Integer;

                default:
                    return SAPbouiCOM.BoFieldsType.ft_AlphaNumeric;
            }
        }
    }
}
