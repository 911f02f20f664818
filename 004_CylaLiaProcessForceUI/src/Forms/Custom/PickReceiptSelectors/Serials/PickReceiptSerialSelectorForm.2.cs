/*
 * Prepares the pick receipt serial selector form. The item grid gets link arrows on ItemCode,
 * WhsCode and ItemRev. The btnAlloc button combo gets four bin allocation choices with fixed
 * English descriptions, shown as descriptions only. The COM wrappers it fetches from the form are
 * released once used. The form then starts on pane 0, and the shared context menu flag is cleared
 * before the registered resizer takes the form. A background thread grows the form to at least its
 * XML size, and errors go to the status bar and the exception handler.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Serials
{
    internal class PickReceiptSerialSelectorForm : AbstractFormInitializer
    {
        public PickReceiptSerialSelectorForm(Application application) : base(application) { }
        public class Controls
        {
            public Controls() { }
            public class grdItems
            { public grdItems() { } }
        }
        public class DataSources
        {
            public DataSources() { }
            public class DataTables
            {
                public DataTables() { }
                public class dtPickItms
                { public dtPickItms() { } public class ColumnNames { public ColumnNames() { } } }
                public class dtSerials
                { public dtSerials() { } public class ColumnNames { public ColumnNames() { } } }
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
                form.Freeze(true);
                var _items = form.Items;
                
                var _item = _items.Item("grdItms");
                Grid _grid = (Grid)_item.Specific;
                UITools.AddYellowArrowToGrid(_grid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(_grid, "WhsCode", "64");
                UITools.AddYellowArrowToGrid(_grid, "ItemRev", "4");
                Marshal.ReleaseComObject(_grid);
                Marshal.ReleaseComObject(_item);

                var _itemBtnAlloc = _items.Item("btnAlloc");
                var btnAlloc = (ButtonCombo)_itemBtnAlloc.Specific;
                // ValidValues is held in its own variable so that it can be released after the Add
                // calls.
                var validValues = btnAlloc.ValidValues;
                // The first string of each pair is the value code reads back on selection; the
                // second is what the user sees.
                validValues.Add("DefaultBin", "Default Bin Location");
                validValues.Add("LastBin", "Last Bin Location That Received Item");
                validValues.Add("CurrentBin", "Item's Current Bin Location");
                validValues.Add("CurrentAndHistorical", "Item's Current And Historical Bin Locations");
                btnAlloc.ExpandType = BoExpandType.et_DescriptionOnly;
                // Release goes innermost first: the value list, then the combo, then its item.
                Marshal.ReleaseComObject(validValues);
                Marshal.ReleaseComObject(btnAlloc);
                Marshal.ReleaseComObject(_itemBtnAlloc);


                Marshal.ReleaseComObject(_items);
                form.PaneLevel = 0;
                FormSettingsHolder.IsContextMenuInitialized = false;
                ((Core.UI.Events.ApplicationItemEvent)Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
                // After 10 ms on a separate thread, each dimension below its XML original is
                // raised to it, so 300 high against an original of 450 becomes 450.
                var thr1 = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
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
                // A failure anywhere above skips the rest of the setup, but finally still
                // unfreezes and shows the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); form.Visible = true; }
        }
    }
}
