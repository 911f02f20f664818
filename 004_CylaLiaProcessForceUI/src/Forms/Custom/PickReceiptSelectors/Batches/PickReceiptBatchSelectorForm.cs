/*
 * Sets up the batch picking selector form once it has loaded in the SAP Business One client.
 * InitializeForm freezes the form, adds yellow link arrows to columns of the grdItms and
 * grdBatches grids, and makes the QCStatus and Status combo columns show descriptions. It then
 * passes the form to the resizer registered for its form type and starts a background thread that
 * grows the form back to at least its XML size. Setup errors are shown on the status bar and
 * registered, and the finally block unfreezes and shows the form on both paths. The nested classes
 * declare nothing but empty constructors.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Batches
{
    internal class PickReceiptBatchSelectorForm : AbstractFormInitializer
    {
        public PickReceiptBatchSelectorForm(Application application)
            : base(application)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from repainting while the grid columns change; the
                // matching Freeze(false) sits in the finally block, so it runs on both the success
                // path and the error path.
                form.Freeze(true);

                Items items = form.Items;
                // Add yellow arrow to ItemCode, WhsCode, ItemRev 
                Item formItem = items.Item("grdItms");
                Grid grid = formItem.Specific as Grid;
                UITools.AddYellowArrowToGrid(grid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(grid, "WhsCode", "64");
                UITools.AddYellowArrowToGrid(grid, "ItemRev", "4");
                // Each COM wrapper is released once it is no longer used, and before formItem is
                // reassigned to the next grid, so the first grid's references are not left waiting
                // for the garbage collector.
                Marshal.ReleaseComObject(grid);
                Marshal.ReleaseComObject(formItem);

                // Add yellow arrow to BinQty, Batch
                formItem = items.Item("grdBatches");
                grid = formItem.Specific as Grid;
                UITools.AddYellowArrowToGrid(grid, "BinQty", "4");
                // Along with the Batch arrow, QCStatus and Status are set to display only the
                // description of each value, and to list only descriptions in their dropdowns,
                // rather than the stored codes.
                UITools.AddYellowArrowToGrid(grid, "Batch", "4"); 
                (grid.Columns.Item("QCStatus") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("QCStatus") as ComboBoxColumn).ExpandType = BoExpandType.et_DescriptionOnly;
                (grid.Columns.Item("Status") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
                (grid.Columns.Item("Status") as ComboBoxColumn).ExpandType = BoExpandType.et_DescriptionOnly;
                Marshal.ReleaseComObject(grid);
                Marshal.ReleaseComObject(formItem);

                // Items is released last, after both grids have been looked up through it.
                Marshal.ReleaseComObject(items);

                // Sets the form's pane level to 0 on every initialization.
                form.PaneLevel = 0;
                // IsContextMenuInitialized is cleared on each load, before the resizer registered
                // for FormTypeEx is updated; the direct cast on the next line throws if that event
                // is not an ApplicationItemEvent, and the exception lands in the catch below.
                FormSettingsHolder.IsContextMenuInitialized = false;
                ((ApplicationItemEvent)ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
                // The resize runs on a separate thread after a short pause, so it happens once
                // this method has returned and the form is visible. Any failure there is registered
                // and the form keeps its size.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each side can only grow: with an originalXmlHeight of 400, a height of
                        // 300 becomes 400, while a height of 500 stays 500.
                        var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(newWidth, newHeight);
                    }
                    catch (Exception resizeEx)
                    {
                        // The catch is needed here because an exception escaping this thread would
                        // not reach the outer catch, and an unhandled exception on a thread ends
                        // the process.
                        ExceptionHandler.RegisterError(resizeEx.Message, true, resizeEx);
                    }
                    finally
                    {
                        // Unfreezing has its own try, so a failure in Freeze(false) is also
                        // registered instead of escaping the thread.
                        try
                        {
                            form.Freeze(false);
                        }
                        catch (Exception freezeEx)
                        {
                            ExceptionHandler.RegisterError(freezeEx.Message, true, freezeEx);
                        }
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                // The status bar message uses a fixed message id, with the exception text as its
                // argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The return ends the method early, but the finally below still runs, so a failed
                // setup still leaves the form unfrozen and visible.
                return;
            }

            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }

        }

        /// <summary>
        /// Declares only a parameterless constructor and empty nested classes, so it holds no
        /// control ids or state that InitializeForm reads.
        /// </summary>
        public class Controls
        {
            public Controls()
            {
            }
            public class GridItems
            {
                public GridItems()
                {
                }

                public class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
            public class GridBatches
            {
                public GridBatches()
                {
                }

                public class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            public class grdItems
            { public grdItems() { } }
            public class grdBatch
            { public grdBatch() { } }
        }

        /// <summary>
        /// Like Controls, this holds only empty nested classes and constructors, and InitializeForm
        /// reads none of them.
        /// </summary>
        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }

                public class dtPickItms
                {
                    public dtPickItms()
                    {
                    }

                    public class ColumnNames
                    {
                        public ColumnNames()
                        {
                        }
                    }
                }

                public class dtBatches
                {
                    public dtBatches()
                    {
                    }

                    public class ColumnNames
                    {
                        public ColumnNames()
                        {
                        }
                    }
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }

        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }

    }
}
