/*
 * Sets up the pick order serial selector form while it is frozen. It loads arrow bitmaps from the
 * working directory into two picture boxes, adds link arrows to key columns of the items grid and
 * both serial grids, and extends the serials data table and grid with one read-only column per
 * user-defined field returned for OSRN. COM wrappers are released after their last use, the auto
 * select button combo is reloaded through the event handler, and form settings are pointed at the
 * serials grid. A background thread then enlarges the form to its original XML size; failures go
 * to the status bar and error log, and the finally block unfreezes and shows the form.
 */
#pragma warning disable
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Serials;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using System;
using System.Threading;
using System.IO;
using CylaLia.Core.DI.Tools;
using System.Runtime.InteropServices;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Serials
{
    internal class PickOrderSerialSelectorForm : AbstractFormInitializer
    {  
        public PickOrderSerialSelectorForm(Application application) : base(application)
        {
        }
        
        public override void InitializeForm(Form form)
        {           
            try
            {
                // Freezing first keeps the grid and item changes below from redrawing one by one;
                // the finally block undoes it.
                form.Freeze(true);
                
                // Both paths depend on the process current directory, so the bitmaps load only if
                // UI\Images exists under it.
                string imgName1 = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\left.bmp");
                string imgName2 = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\right.bmp");
                
                // loading image files
                var picBox = form.Items.Item("btnCpyRght").Specific as SAPbouiCOM.PictureBox;
                picBox.Picture = imgName2;
                picBox = form.Items.Item("btnCpyLeft").Specific as SAPbouiCOM.PictureBox;
                picBox.Picture = imgName1;

                SAPbouiCOM.Items oItems = form.Items;
                SAPbouiCOM.Item oItem = oItems.Item("grdItms");

                SAPbouiCOM.Grid oGrid = (oItem.Specific as SAPbouiCOM.Grid);
                UITools.AddYellowArrowToGrid(oGrid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(oGrid, "WhsCode", "64");
                
                // oGrid and oItem are not used again, so they are released now, while oItems stays
                // alive because later lookups still go through it until it is released near the
                // end.
                Marshal.ReleaseComObject(oGrid);
                Marshal.ReleaseComObject(oItem);

                // Add extra columns to datatable for UDF fields in grid 
                var columns = UDFTools.GetUDFFromSystemTable(string.Empty, "OSRN");
                
                var dtSerials = form.DataSources.DataTables.Item("dtSerials");
                
                var oItem1 = oItems.Item("grdSerials");
                
                Grid grdaddedSerials = (oItems.Item("grdSelSer").Specific as SAPbouiCOM.Grid);
                
                var btnCpyRght = form.Items.Item("AutoSelect").Specific as SAPbouiCOM.ButtonCombo;
                // The description-only expand type is set before the handler reloads the combo's
                // entries.
                btnCpyRght.ExpandType = BoExpandType.et_DescriptionOnly;
                PickOrderSerialSelectorEventHandler.ReloadAutoSelectButton(btnCpyRght, true);

                var grd = (oItem1.Specific as Grid);

                // For each user-defined field, dtSerials gets a 254-character alphanumeric column
                // of the same name, and the grid column looked up by that name gets the field
                // description as caption and description and is made read-only; with no fields the
                // loop adds nothing.
                foreach (var column in columns)
                {
                    dtSerials.Columns.Add(column.GetName(), BoFieldsType.ft_AlphaNumeric, 254);
                    grd.Columns.Item(column.GetName()).TitleObject.Caption = column.GetDescription();
                    grd.Columns.Item(column.GetName()).Description = column.GetDescription();
                    grd.Columns.Item(column.GetName()).Editable = false;                    
                }                

                UITools.AddYellowArrowToGrid(grd, "ManSerial", "4");
                UITools.AddYellowArrowToGrid(grd, "IntSerial", "4");
                UITools.AddYellowArrowToGrid(grd, "BatchId", "4");
                UITools.AddYellowArrowToGrid(grd, "SysNum", "4");
                
                UITools.AddYellowArrowToGrid(grdaddedSerials, "ManSerial", "4");
                UITools.AddYellowArrowToGrid(grdaddedSerials, "IntSerNum", "4");
                UITools.AddYellowArrowToGrid(grdaddedSerials, "BatchId", "4");
                
                Marshal.ReleaseComObject(grd);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grdaddedSerials);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(btnCpyRght);

                Marshal.ReleaseComObject(oItem1);
                Marshal.ReleaseComObject(oItems);

                // MatrixUID tells the form settings which grid they apply to, and the shared
                // context menu flag is reset to false for this newly opened form.
                form.PaneLevel = 0;
                form.Settings.MatrixUID = "grdSerials";
                FormSettingsHolder.IsContextMenuInitialized = false;
                
                (UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                Thread myNewThread = new Thread(() =>
                {
                    try
                    {
                            System.Threading.Thread.Sleep(10);
                            form.Freeze(true);

                            // Each dimension becomes the larger of its current size and the
                            // inherited original XML size, so a width of 600 against an original
                            // 800 becomes 800.
                            int h1 = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int w1 = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                            form.Resize(w1, h1);

                            form.Freeze(false);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            // A failure to unfreeze is swallowed so the original exception is
                            // still the one registered and displayed.
                            form.Freeze(false);
                        }
                        catch (Exception)
                        {
                        }
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                });

                myNewThread.Start();
            }
            catch (Exception exc)
            {
                // The failure is shown on the status bar under the given message key with the
                // exception text, then also registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
				form.Visible = true;
            }

        }

        /// <summary>
        /// These nested classes, named after the form's items grid and its three data tables,
        /// declare no members here.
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
#pragma warning restore
