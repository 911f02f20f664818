/*
 * Sets up the pick receipt serial selector form after it loads. InitializeForm freezes the form,
 * adds yellow link arrows to three columns of the grdItms grid and fills the btnAlloc button combo
 * with four fixed English allocation choices. It releases each COM wrapper it obtains, then
 * updates the resizer registered for FormTypeEx and starts a background thread that grows the form
 * to at least its XML size. Setup errors are shown on the status bar and registered, and the
 * finally block unfreezes and shows the form on both paths. The nested classes declare only empty
 * constructors.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.Serials
{
    internal class PickReceiptSerialSelectorForm : AbstractFormInitializer
    {
        public PickReceiptSerialSelectorForm(Application application)
            : base(application)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // Items is kept in a local so it can be released explicitly once both the grid and
                // the button combo have been looked up through it.
                Items items = form.Items;
                // Add yellow arrow to ItemCode, WhsCode, ItemRev 
                Item formItem = items.Item("grdItms");
                Grid grid = formItem.Specific as Grid;
                UITools.AddYellowArrowToGrid(grid, "ItemCode", "4");
                UITools.AddYellowArrowToGrid(grid, "WhsCode", "64");
                UITools.AddYellowArrowToGrid(grid, "ItemRev", "4");
                // The grid and its item are released before formItem is reused for btnAlloc.
                Marshal.ReleaseComObject(grid);
                Marshal.ReleaseComObject(formItem);

                formItem = items.Item("btnAlloc");
                ButtonCombo btnAlloc = formItem.Specific as ButtonCombo;
                // The descriptions are fixed English text; unlike the bin allocation form, this
                // list has no Remain entry, so it offers four choices.
                ValidValues vv = btnAlloc.ValidValues;
                vv.Add("DefaultBin", "Default Bin Location");
                vv.Add("LastBin", "Last Bin Location That Received Item");
                vv.Add("CurrentBin", "Item's Current Bin Location");
                vv.Add("CurrentAndHistorical", "Item's Current And Historical Bin Locations");
                // With et_DescriptionOnly, the dropdown lists only those descriptions and not the
                // keys.
                btnAlloc.ExpandType = BoExpandType.et_DescriptionOnly;
                // Release runs from the innermost wrapper outward: ValidValues, then the combo,
                // then its item, and finally Items.
                Marshal.ReleaseComObject(vv);
                Marshal.ReleaseComObject(btnAlloc);
                Marshal.ReleaseComObject(formItem);

                Marshal.ReleaseComObject(items);

                // The pane level is reset to 0 and IsContextMenuInitialized is cleared on each
                // initialization; the direct cast on the following line throws into the catch
                // below if the registered event is not an ApplicationItemEvent.
                form.PaneLevel = 0;
                FormSettingsHolder.IsContextMenuInitialized = false;
                ((ApplicationItemEvent)ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
                new Thread(() =>
                {
                    // The outer try has an empty catch, so any error from the pause, freezing,
                    // resizing or unfreezing is dropped without being registered and cannot escape
                    // the thread.
                    try
                    {
                        // The short pause gives InitializeForm time to return, so its finally
                        // block can unfreeze and show the form before this thread resizes it.
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // The inner finally unfreezes the form again even if reading the size or
                        // calling Resize throws.
                        try
                        {
                            // Each side only grows: a width of 600 with an originalXmlWidth of 800
                            // becomes 800, while a width of 900 stays 900.
                            var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(newWidth, newHeight);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The return still lets the finally run, so the form ends up unfrozen and visible
                // after a failed setup.
                return;
            }

            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }

        }

        /// <summary>
        /// Controls and the other nested classes below declare only parameterless constructors, and
        /// InitializeForm uses none of them.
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

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            public class GridSerials
            {
                public GridSerials()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            public class grdItems
            { public grdItems() { } }
        }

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

                public class dtSerials
                {
                    public dtSerials()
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
