/*
 * Sets up the serial selection form. It looks up the items grid, the auto select button combo, the
 * available and selected serial grids, and two copy arrow pictures. It loads the arrow bitmaps
 * from the working directory and applies UITools.AddYellowArrowToGrid to the key columns. For each
 * user-defined field that UDFTools returns for OSRN, it adds a text column to both serial data
 * tables and gives the matching grid columns a caption. Every COM object taken during this setup
 * is released in finally blocks. Afterwards it sets the pane and matrix settings, clears the
 * context menu flag, hands the layout to the resizer and starts a thread that restores the minimum
 * XML size.
 */
using CylaLia.Core.Attributes.UI.Forms;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Serials;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Serials
{
    /// <summary>
    /// The Id attribute ties this initializer to the form type declared by
    /// PickOrderSerialSelectorEventHandler, and the Xml attribute gives the name used for its XML
    /// definition.
    /// </summary>
    [CylaLia.Core.Attributes.UI.Forms.Id(PickOrderSerialSelectorEventHandler.FormType)]
    [Xml(Name = "PickOrderSerialSelectorXml")]
    internal class PickOrderSerialSelectorForm :
        CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public PickOrderSerialSelectorForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Form formX = form;

            try
            {
                // The form stays frozen while columns, captions and pictures change; the outer
                // finally block unfreezes it even if setup fails.
                formX.Freeze(true);
                ///
                ///Controls
                ///
                SAPbouiCOM.Items xItems = formX.Items;
                SAPbouiCOM.Item xGridItem = xItems.Item("grdItms");
                SAPbouiCOM.Grid xGridItems = xGridItem.Specific as SAPbouiCOM.Grid;

                SAPbouiCOM.Item xBtnAutoSelect = xItems.Item("AutoSelect");
                SAPbouiCOM.ButtonCombo xBtnAutoSelectCombo = xBtnAutoSelect.Specific as SAPbouiCOM.ButtonCombo;

                // Despite their names, xWarehouseItem and xGridWarehouse wrap "grdSerials", the
                // available serials grid, and the SelWarehouse variables below wrap "grdSelSer",
                // the selected serials grid.
                SAPbouiCOM.Item xWarehouseItem = xItems.Item("grdSerials");
                SAPbouiCOM.Grid xGridWarehouse = xWarehouseItem.Specific as SAPbouiCOM.Grid;
                SAPbouiCOM.GridColumns xGridWarehouseColumns = xGridWarehouse.Columns;

                SAPbouiCOM.Item xSelWarehouseItem = xItems.Item("grdSelSer");
                SAPbouiCOM.Grid xGridSelWarehouse = xSelWarehouseItem.Specific as SAPbouiCOM.Grid;
                SAPbouiCOM.GridColumns xGridSelWarehouseColumns = xGridSelWarehouse.Columns;

                SAPbouiCOM.Item xBtnCpyRItem = xItems.Item("btnCpyRght");
                SAPbouiCOM.PictureBox xBtnCpyR = xBtnCpyRItem.Specific as SAPbouiCOM.PictureBox;

                SAPbouiCOM.Item xBtnCpyLItem = xItems.Item("btnCpyLeft");
                SAPbouiCOM.PictureBox xBtnCpyl = xBtnCpyLItem.Specific as SAPbouiCOM.PictureBox;

                ///
                ///DataSources
                ///
                SAPbouiCOM.DataSource xDataSources = formX.DataSources;
                // The loop below adds each field as a column to both dtSerials and dtSelSer, then
                // expects both grids to expose a column of that same name.
                SAPbouiCOM.DataTables xDataTables = xDataSources.DataTables;
                SAPbouiCOM.DataTable xSerialsDT = xDataTables.Item("dtSerials");
                SAPbouiCOM.DataColumns xSerDtColumns = xSerialsDT.Columns;
                SAPbouiCOM.DataTable xSelSerialsDT = xDataTables.Item("dtSelSer");
                SAPbouiCOM.DataColumns xSelSerDtColumns = xSelSerialsDT.Columns;

                /////
                /////Metody
                /////
                try
                {
                    // Both paths are built from the process's current directory, so the bitmaps
                    // are found only if "UI\Images" lies under that directory at run time.
                    xBtnCpyR.Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\right.bmp");
                    xBtnCpyl.Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\left.bmp");

                    //ADD ARROW TO GRID FOR ITEM && WHS -UI
                    UITools.AddYellowArrowToGrid(xGridItems, "ItemCode", "4");
                    UITools.AddYellowArrowToGrid(xGridItems, "WhsCode", "64");

                    // The list of user-defined fields drives the loop below, which adds one column
                    // per field to both tables and both grids.
                    List<ICustomField> xFields = UDFTools.GetUDFFromSystemTable(string.Empty, "OSRN",
                        new List<string> { "ExpiryTime" });

                    // The expand type is set before the combo is handed to ReloadAutoSelectButton,
                    // so only descriptions are shown for the values it holds.
                    xBtnAutoSelectCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                    PickOrderSerialSelectorEventHandler.ReloadAutoSelectButton(xBtnAutoSelectCombo, true);

                    foreach (ICustomField oField in xFields)
                    {
                        string Name = oField.GetName();
                        string Description = oField.GetDescription();


                        // Every field is added as alphanumeric text of up to 254 characters,
                        // whatever the field's own type, so both tables share the same column
                        // layout.
                        xSerDtColumns.Add(Name, BoFieldsType.ft_AlphaNumeric, 254);
                        xSelSerDtColumns.Add(Name, BoFieldsType.ft_AlphaNumeric, 254);

                        // Columns are looked up by field name, captioned with the field
                        // description and made read-only in both grids.
                        GridColumn oCol = xGridWarehouseColumns.Item(Name);
                        GridColumn oSelCol = xGridSelWarehouseColumns.Item(Name);
                        try
                        {
                            oCol.TitleObject.Caption = Description;
                            oCol.Description = Description;
                            oCol.Editable = false;
                            oSelCol.TitleObject.Caption = Description;
                            oSelCol.Description = Description;
                            oSelCol.Editable = false;
                        }
                        finally
                        {
                            // The column wrappers are released in a finally block, so they are
                            // freed even if setting a caption throws.
                            Memory.ReleaseComObject(oSelCol, oCol);
                        }
                    }

                    // The same four key columns get the call in both serial grids.
                    UITools.AddYellowArrowToGrid(xGridWarehouse, "ManSerial", "4");
                    UITools.AddYellowArrowToGrid(xGridWarehouse, "IntSerial", "4");
                    UITools.AddYellowArrowToGrid(xGridWarehouse, "BatchId", "4");
                    UITools.AddYellowArrowToGrid(xGridWarehouse, "SysNum", "4");

                    UITools.AddYellowArrowToGrid(xGridSelWarehouse, "ManSerial", "4");
                    UITools.AddYellowArrowToGrid(xGridSelWarehouse, "IntSerial", "4");
                    UITools.AddYellowArrowToGrid(xGridSelWarehouse, "BatchId", "4");
                    UITools.AddYellowArrowToGrid(xGridSelWarehouse, "SysNum", "4");
                }
                finally
                {
                    // Every wrapper taken above is released even if setup throws; formX is not in
                    // the list because the code below and the resize thread still use it.
                    Memory.ReleaseComObject(
                        xItems, xGridItem, xGridItems, xBtnAutoSelect, xBtnAutoSelectCombo, xGridWarehouseColumns, xWarehouseItem, xGridWarehouse, xGridSelWarehouseColumns, xSelWarehouseItem, xGridSelWarehouse,
                        xBtnCpyRItem, xBtnCpyR, xBtnCpyLItem, xBtnCpyl, xDataSources, xDataTables, xSerialsDT, xSerDtColumns, xSelSerialsDT, xSelSerDtColumns);
                }

                // MatrixUID names "grdSerials" as the grid that the form settings apply to.
                formX.PaneLevel = 0;
                formX.Settings.MatrixUID = "grdSerials";

                // The static-looking flag is cleared each time a form of this type is initialized.
                FormSettingsHolder.IsContextMenuInitialized = false;
                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent)
                    .formresizer.UpdateFromOnLoad(formX);

                // The frozen flag records whether Freeze(true) succeeded, so the catch block
                // unfreezes the form only in that case. Any exception ends the thread without
                // being reported.
                new Thread(() =>
                {
                    bool frozen = false;
                    try
                    {
                        Thread.Sleep(10);
                        formX.Freeze(true);
                        frozen = true;

                        // Each size is raised to the XML value when smaller; with originalXmlWidth
                        // 600, a width of 550 becomes 600 and a width of 800 stays 800.
                        int Height = formX.Height < originalXmlHeight ? originalXmlHeight : formX.Height;
                        int Width = formX.Width < originalXmlWidth ? originalXmlWidth : formX.Width;

                        formX.Resize(Width, Height);
                        formX.Freeze(false);
                        frozen = false;
                    }
                    catch
                    {
                        if (frozen)
                        {
                            try
                            {
                                formX.Freeze(false);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                ).Start();
            }
            catch (Exception exc)
            {
                // Failures are shown on the status bar under the
                // "DORBEFEN_ProcessForceForm_FormInitError" message key and also logged through
                // ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // This runs in every case, so the form is unfrozen and shown even after a failed
                // setup.
                formX.Freeze(false);
                formX.Visible = true;
            }
        }

        /// <summary>
        /// These nested classes declare no members.
        /// </summary>
        public class Controls
        {
            public class grdItems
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

                public class dtSerials
                {
                    public class ColumnNames
                    {
                    }
                }

                public class dtSelSer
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
    }
}
