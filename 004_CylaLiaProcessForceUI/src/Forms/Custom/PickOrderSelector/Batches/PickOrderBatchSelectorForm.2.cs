/*
 * Builds the batch selector for pick orders. It sets the copy-left and copy-right button images,
 * configures the items grid and three batch grids (batches, batches by bin, selected batches),
 * adds a blank entry to each Status combo column, fills the auto-select button, and adds link
 * arrows and automatic BatchQty totals. Every OBTN user-defined field except ExpiryTime is then
 * appended as a read-only column to the three batch tables and grids, with GetFieldType and
 * GetSize turning each field's DI metadata into the column type and size. It ends by setting the
 * matrix UID, pane level and resizer and starting a thread that grows the form to its original XML
 * size; errors go to the status bar and the exception handler.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using DataColumn = SAPbouiCOM.DataColumn;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Data;
using System.Resources;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches
{
    class PickOrderBatchSelectorForm : AbstractFormInitializer
    {
        public PickOrderBatchSelectorForm(SAPbouiCOM.Application application)
            : base(application)
        {

        }
        #region Fields

        #endregion Fields

        #region Initialization
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Image paths are built from the process's current working directory, so the
                // bitmaps are looked up under UI\Images relative to it.
                var currentExecutablePath = Environment.CurrentDirectory;
                var leftImgPath = Path.Combine(currentExecutablePath, @"UI\Images\left.bmp");
                var rightImgPath = Path.Combine(currentExecutablePath, @"UI\Images\right.bmp");
                (form.Items.Item("btnCpyRght").Specific as PictureBox).Picture = rightImgPath;
                (form.Items.Item("btnCpyLeft").Specific as PictureBox).Picture = leftImgPath;
                var formItems = form.Items;
                SAPbouiCOM.Item grdItemsItem = formItems.Item("grdItms");
                SAPbouiCOM.Grid grdItemsGrid = grdItemsItem.Specific as SAPbouiCOM.Grid;
                // Each item wrapper is released as soon as its Grid has been obtained; the Grid
                // references are what the rest of the method uses.
                Marshal.ReleaseComObject(grdItemsItem);
                SAPbouiCOM.Item grdBatchesItem = formItems.Item("grdBatches");
                SAPbouiCOM.Grid grdBatchesGrid = grdBatchesItem.Specific as SAPbouiCOM.Grid;
                Marshal.ReleaseComObject(grdBatchesItem);
                SAPbouiCOM.Item grdBatchesBinItem = formItems.Item("grdBtch");
                SAPbouiCOM.Grid grdBatchesBinGrid = grdBatchesBinItem.Specific as SAPbouiCOM.Grid;
                Marshal.ReleaseComObject(grdBatchesBinItem);
                SAPbouiCOM.Item grdSelBtnItem = formItems.Item("grdSelBtn");
                SAPbouiCOM.Grid grdSelBtn = grdSelBtnItem.Specific as SAPbouiCOM.Grid;
                Marshal.ReleaseComObject(grdSelBtnItem);
                // The Status column shows descriptions, and an empty value/description pair is
                // added so a blank status has a matching entry; the selected and bin grids get the
                // same setup below.
                ComboBoxColumn grdBatchesColumn = grdBatchesGrid.Columns.Item("Status") as ComboBoxColumn;
                grdBatchesColumn.DisplayType = BoComboDisplayType.cdt_Description;
                grdBatchesColumn.ValidValues.Add("", "");

                ComboBoxColumn selBatchesColumn = grdSelBtn.Columns.Item("Status") as ComboBoxColumn;
                selBatchesColumn.DisplayType = BoComboDisplayType.cdt_Description;
                selBatchesColumn.ValidValues.Add("", "");
                ButtonCombo autoSelectButton = form.Items.Item("AutoSelect").Specific as ButtonCombo;
                autoSelectButton.ExpandType = BoExpandType.et_DescriptionOnly;


                // The button is set to show descriptions only before the batch selector event
                // handler fills its choices.
                PickOrderBatchSelectorEventHandler.ReloadAutoSelectButton(autoSelectButton, true);
                ComboBoxColumn grdBatchColumn = grdBatchesBinGrid.Columns.Item("Status") as ComboBoxColumn;
                grdBatchColumn.DisplayType = BoComboDisplayType.cdt_Description;
                grdBatchColumn.ValidValues.Add("", "");
                // Link arrows go on the item and warehouse columns of the items grid and on the
                // batch, system number, bin code and bin allocation columns of the other grids;
                // each call names the grid, the column and a link code.
                UITools.AddYellowArrowToGrid(grdItemsGrid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(grdItemsGrid, "WhsCode", "64");
                UITools.AddYellowArrowToGrid(grdBatchesGrid, "Batch", "106");
                UITools.AddYellowArrowToGrid(grdBatchesGrid, "SysNum", "106");
                UITools.AddYellowArrowToGrid(grdBatchesBinGrid, "Batch", "106");
                UITools.AddYellowArrowToGrid(grdBatchesBinGrid, "SysNum", "106");
                UITools.AddYellowArrowToGrid(grdBatchesBinGrid, "BinCode", "4");
                ((grdBatchesGrid.Columns.Item("BatchQty") as EditTextColumn).ColumnSetting as IColumnSetting).SumType = BoColumnSumType.bst_Auto;
                ((grdBatchesBinGrid.Columns.Item("BatchQty") as EditTextColumn).ColumnSetting as IColumnSetting).SumType = BoColumnSumType.bst_Auto;
                ((grdSelBtn.Columns.Item("BatchQty") as EditTextColumn).ColumnSetting as IColumnSetting).SumType = BoColumnSumType.bst_Auto;
                UITools.AddYellowArrowToGrid(grdSelBtn, "Batch", "106");
                UITools.AddYellowArrowToGrid(grdSelBtn, "BinAlloc", "4");
                UITools.AddYellowArrowToGrid(grdSelBtn, "BinCode", "4");
                // User-defined fields of the OBTN table; the three data tables are fetched once so
                // that each field can be added to all of them.
                var udfFields = UDFTools.GetUDFFromSystemTable(string.Empty, "OBTN");
                var dtArray = form.DataSources.DataTables;
                var dtBatches = dtArray.Item("dtBatches");
                var dtBinBat = dtArray.Item("dtBinBat");
                var dtSelBtn = dtArray.Item("dtSelBtn");

                // For each field, a column of the same name is added to dtBatches, dtBinBat and
                // dtSelBtn and then fetched by that name from grdBatches, grdBtch and grdSelBtn,
                // so each grid must show its table for the lookup to find the new column. Only
                // dtBatches takes its size from GetSize; the other two always use 254, so an alpha
                // field with edit size 10 is 10 wide in dtBatches and 254 wide in the others.
                // Captions and descriptions come from the field description, and every added
                // column is read-only.
                foreach (var field in udfFields.Where(p => p.GetName() != "ExpiryTime"))
                {
                    dtBatches.Columns.Add(field.GetName(), GetFieldType(field), GetSize(field));
                    var col = grdBatchesGrid.Columns.Item(field.GetName());
                    col.TitleObject.Caption = field.GetDescription();
                    col.Description = field.GetDescription();
                    col.Editable = false;
                    dtBinBat.Columns.Add(field.GetName(), GetFieldType(field), 254);
                    var col1 = grdBatchesBinGrid.Columns.Item(field.GetName());
                    col1.TitleObject.Caption = field.GetDescription();
                    col1.Description = field.GetDescription();
                    col1.Editable = false;
                    dtSelBtn.Columns.Add(field.GetName(), GetFieldType(field), 254);
                    var col2 = grdSelBtn.Columns.Item(field.GetName());
                    col2.TitleObject.Caption = field.GetDescription();
                    col2.Description = field.GetDescription();
                    col2.Editable = false;
                    // Fields with valid values become combo box columns in all three grids,
                    // showing and expanding descriptions only; every key/value pair is added to
                    // each grid, followed by a blank entry for empty values.
                    if (field.ValidValuesMD.Count > 0)
                    {
                        col.Type = BoGridColumnType.gct_ComboBox;
                        col1.Type = BoGridColumnType.gct_ComboBox;
                        col2.Type = BoGridColumnType.gct_ComboBox;
                        // The columns are fetched again after their Type has changed and are cast
                        // to ComboBoxColumn to set display, expand and valid values.
                        var cbColumn = grdBatchesGrid.Columns.Item(field.GetName()) as ComboBoxColumn;
                        var cbColumn1 = grdBatchesBinGrid.Columns.Item(field.GetName()) as ComboBoxColumn;
                        var cbColumn2 = grdSelBtn.Columns.Item(field.GetName()) as ComboBoxColumn;
                        cbColumn.DisplayType = BoComboDisplayType.cdt_Description;
                        cbColumn1.DisplayType = BoComboDisplayType.cdt_Description;
                        cbColumn2.DisplayType = BoComboDisplayType.cdt_Description;

                        cbColumn.ExpandType = BoExpandType.et_DescriptionOnly;
                        cbColumn1.ExpandType = BoExpandType.et_DescriptionOnly;
                        cbColumn2.ExpandType = BoExpandType.et_DescriptionOnly;
                        foreach (var kv in field.ValidValuesMD)
                        {
                            cbColumn.ValidValues.Add(kv.Key, kv.Value);
                            cbColumn1.ValidValues.Add(kv.Key, kv.Value);
                            cbColumn2.ValidValues.Add(kv.Key, kv.Value);
                        }
                        cbColumn.ValidValues.Add("", "");
                        cbColumn1.ValidValues.Add("", "");
                        cbColumn2.ValidValues.Add("", "");
                    }

                }
                // The matrix UID points at the batches grid; only the items grid and the item
                // collection are released at this point.
                form.Settings.MatrixUID = "grdBatches";
                Marshal.ReleaseComObject(grdItemsGrid);
                Marshal.ReleaseComObject(formItems);
                form.PaneLevel = 0;
                FormSettingsHolder.IsContextMenuInitialized = false;
                ((UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx))as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // After 10 ms the form is frozen, resized to at least its original XML width and
                // height, and unfrozen; this Freeze(false) is the only unfreeze in this method,
                // and any exception in the thread is swallowed.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(Width: width, Height: height);
                        form.Freeze(false);
                    }
                    catch { }
                });
                t.Start();
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        /// <summary>
        /// Column size for a field: date fields are 8, memo fields are 0, and every other type,
        /// including each float subtype, uses the field's edit size. ICustomField.GetType here
        /// returns the DI field type, not the CLR type.
        /// </summary>
        private static int GetSize(ICustomField field)
        {
            switch (field.GetType())
            {
                case SAPbobsCOM.BoFieldTypes.db_Alpha:
                    return field.GetEditSize();

                case SAPbobsCOM.BoFieldTypes.db_Date:
                    return 8;

                case SAPbobsCOM.BoFieldTypes.db_Float:
                    switch (field.GetSubType())
                    {
                        default:
                            return field.GetEditSize();
                    }
                case SAPbobsCOM.BoFieldTypes.db_Memo:
                    return 0;

                case SAPbobsCOM.BoFieldTypes.db_Numeric:
                    return field.GetEditSize();

                default:
                    return field.GetEditSize();
            }
        }
        /// <summary>
        /// Maps a field's DI type and subtype to a UI data table column type. Alpha becomes
        /// alphanumeric and memo becomes text, while date or numeric fields with the time subtype
        /// become short numbers and otherwise become date or integer. Float fields follow their
        /// subtype, so st_Quantity gives ft_Quantity and st_Price gives ft_Price, while st_None,
        /// phone, address, link, image, time and unlisted subtypes fall back to alphanumeric, as
        /// does any unlisted type.
        /// </summary>
        private static BoFieldsType GetFieldType(ICustomField field)
        {
            switch (field.GetType())
            {
                case SAPbobsCOM.BoFieldTypes.db_Alpha:

                    return BoFieldsType.ft_AlphaNumeric;

                case SAPbobsCOM.BoFieldTypes.db_Date:
                    if (field.GetSubType() == BoFldSubTypes.st_Time)
                        return BoFieldsType.ft_ShortNumber;
                    else
                        return BoFieldsType.ft_Date;

                case SAPbobsCOM.BoFieldTypes.db_Float:
                    switch (field.GetSubType())
                    {
                        case SAPbobsCOM.BoFldSubTypes.st_None:
                        case SAPbobsCOM.BoFldSubTypes.st_Phone:
                        case SAPbobsCOM.BoFldSubTypes.st_Address:
                        case SAPbobsCOM.BoFldSubTypes.st_Link:
                        case SAPbobsCOM.BoFldSubTypes.st_Image:
                        case SAPbobsCOM.BoFldSubTypes.st_Time:
                            return BoFieldsType.ft_AlphaNumeric;

                        case BoFldSubTypes.st_Measurement:
                            return BoFieldsType.ft_Measure;

                        case BoFldSubTypes.st_Percentage:
                            return BoFieldsType.ft_Percent;

                        case BoFldSubTypes.st_Price:
                            return BoFieldsType.ft_Price;

                        case BoFldSubTypes.st_Quantity:
                            return BoFieldsType.ft_Quantity;

                        case BoFldSubTypes.st_Rate:
                            return BoFieldsType.ft_Rate;

                        case BoFldSubTypes.st_Sum:
                            return BoFieldsType.ft_Sum;

                        default:
                            return BoFieldsType.ft_AlphaNumeric;
                    }
                case SAPbobsCOM.BoFieldTypes.db_Memo:
                    return BoFieldsType.ft_Text;

                case SAPbobsCOM.BoFieldTypes.db_Numeric:
                    if (field.GetSubType() == BoFldSubTypes.st_Time)
                        return BoFieldsType.ft_ShortNumber;
                    else
                        return BoFieldsType.ft_Integer;

                default:
                    return BoFieldsType.ft_AlphaNumeric;
            }
        }
        #endregion Initialization

        #region ControlObjects
        #region Controls
        /// <summary>
        /// These nested classes, like those under DataSources, ChooseFromLists and
        /// ContextMenuItems, hold no members.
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
        #endregion Controls

        #region LayoutObjects     
        #region DataSources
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
        #endregion DataSources

        #region ChooseFromLists
        public class ChooseFromLists
        {
        }
        #endregion ChooseFromLists

        #region ContextMenu
        public class ContextMenuItems
        {
        }
        #endregion ContextMenu
        #endregion LayoutObjects
        #endregion ControlObjects
    }
}
