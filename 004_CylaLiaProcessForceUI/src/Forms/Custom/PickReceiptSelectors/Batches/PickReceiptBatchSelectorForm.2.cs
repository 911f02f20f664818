/*
 * Sets up the pick receipt batch selector form after it loads. It adds link arrows to columns of
 * the item grid and the batch grid, and makes the batch grid's QCStatus and Status combos show
 * only descriptions. The COM wrappers it takes from the form are released once used, and the form
 * is handed to the registered resizer. A background thread then enlarges the form to at least its
 * XML size, and the finally block unfreezes and shows the form in every case.
 */
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Batches
{
    internal class PickReceiptBatchSelectorForm : AbstractFormInitializer
    {
        public PickReceiptBatchSelectorForm(Application application) : base(application) { }
        public class Controls
        {
            public Controls() { }
            public class grdItems
            { public grdItems() { } }
            public class grdBatch
            { public grdBatch() { } }
        }
        public class DataSources
        {
            public DataSources() { }
            public class DataTables
            {
                public DataTables() { }
                public class dtPickItms
                { public dtPickItms() { } public class ColumnNames { public ColumnNames() { } } }
                public class dtBatches
                { public dtBatches() { } public class ColumnNames { public ColumnNames() { } } }
            }
            public class DbDataSources
            { public DbDataSources() { } }
            public class UserDataSources
            { public UserDataSources() { } }
        }
        public class ChooseFromLists
        { public ChooseFromLists() { } }
        public class ContextMenuItems
        { public ContextMenuItems() { } }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing keeps the client from redrawing while the grid changes below are
                // applied; the finally block lifts it.
                form.Freeze(true);
                var _items = form.Items;

                var _item = _items.Item("grdItms");
                Grid _grid = (Grid)_item.Specific;
                UITools.AddYellowArrowToGrid(_grid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(_grid, "WhsCode", "64");
                UITools.AddYellowArrowToGrid(_grid, "ItemRev", "4");
                // ReleaseComObject frees the Grid and Item COM references as soon as they are no
                // longer used, rather than leaving them to the garbage collector.
                Marshal.ReleaseComObject(_grid);
                Marshal.ReleaseComObject(_item);

                var _itemBatches = _items.Item("grdBatches");
                Grid _gridBatches = (Grid)_itemBatches.Specific;
                UITools.AddYellowArrowToGrid(_gridBatches, "BinQty", "4");
                // After the arrows, the following lines make the QCStatus and Status combo columns
                // both display and expand only their descriptions, not their stored values.
                UITools.AddYellowArrowToGrid(_gridBatches, "Batch", "4");
                ((ComboBoxColumn)_gridBatches.Columns.Item("QCStatus")).DisplayType = BoComboDisplayType.cdt_Description;
                ((ComboBoxColumn)_gridBatches.Columns.Item("QCStatus")).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBoxColumn)_gridBatches.Columns.Item("Status")).DisplayType = BoComboDisplayType.cdt_Description;
                ((ComboBoxColumn)_gridBatches.Columns.Item("Status")).ExpandType = BoExpandType.et_DescriptionOnly;
                Marshal.ReleaseComObject(_gridBatches);
                Marshal.ReleaseComObject(_itemBatches);

                Marshal.ReleaseComObject(_items);
                form.PaneLevel = 0;
                FormSettingsHolder.IsContextMenuInitialized = false;
                ((Core.UI.Events.ApplicationItemEvent)Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
                // The resize runs on its own thread after a 10 ms sleep, outside this method's try
                // block, and its empty catch discards any error it raises.
                var thr1 = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is raised to its XML original when smaller. A form 500
                        // high with an original of 600 becomes 600, while one 700 high stays 700.
                        int hh = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int ww = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(ww, hh);
                        form.Freeze(false);
                    }
                    catch { }
                });
                thr1.Start();
            }
            catch (Exception ex)
            {
                // A failure at any step above skips the rest of the setup, but finally still
                // unfreezes and shows the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); form.Visible = true; }
        }
    }
}
