/*
 * Prepares the operation binding form. Combo boxes and combo columns show descriptions, and item
 * and operation columns in several grids get linked object type "4". The add and delete picture
 * boxes get their bitmaps from the working directory. After the form is shown and the resizer is
 * updated, a background thread enlarges the form to at least its XML size and clicks the first
 * tab.
 */
using System;
using System.IO;
using System.Threading;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind
{
    [LoadForm("UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml", new string[] { "DORBEFEN_MorOperDet" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Base)]
    public class ManufacturingOrderOperationBindForm : AbstractFormInitializer
    {
        public ManufacturingOrderOperationBindForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            Items items = form.Items;

            // Only the description is shown in these three combo boxes.
            UITools.SetExpandTypeToCombobox(form, "OBDirCbx");
            UITools.SetExpandTypeToCombobox(form, "OBPoprCbx");
            UITools.SetExpandTypeToCombobox(form, "OBItmCbx");

            // Each grid fetched in this loop has its COM wrapper released right after its columns
            // are set.
            string[] gridNames = { "OBPprpGrp" };
            Grid grid;
            foreach (var gridName in gridNames)
            {
                grid = items.Item(gridName).Specific as Grid;
                try
                {
                    var cbCol = (ComboBoxColumn)grid.Columns.Item("U_PrpConType");
                    cbCol.DisplayType = BoComboDisplayType.cdt_Description;
                    cbCol.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(grid);
                }
            }

            // In these four grids the item type column is named either "ItemType" or "U_ItemType".
            // The first name is tried, and any exception falls back to the second.
            string[] set1 = { "OBSelInGrd",
                              "OBSelOutGr",
                              "OBInptGrd",
                              "OBOutGrd"};
            foreach (var gridName in set1)
            {
                grid = items.Item(gridName).Specific as Grid;
                try
                {
                    var cbCol = (ComboBoxColumn)grid.Columns.Item("ItemType");

                    cbCol.DisplayType = BoComboDisplayType.cdt_Description;
                    cbCol.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                catch
                {
                    // If the fallback fails too, the exception leaves InitializeForm after the
                    // finally block has released the grid.
                    var cbCol = (ComboBoxColumn)grid.Columns.Item("U_ItemType");

                    cbCol.DisplayType = BoComboDisplayType.cdt_Description;
                    cbCol.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(grid);
                }
            }
            // Each grid is fetched again because the earlier wrappers were released. These later
            // wrappers are not released.
            grid = items.Item("OBPprpGrp").Specific as Grid;
            (grid.Columns.Item("U_PrpCode") as EditTextColumn).LinkedObjectType = "4";

            grid = items.Item("OBInptGrd").Specific as Grid;
            (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";
            (grid.Columns.Item("ItemName") as EditTextColumn).LinkedObjectType = "4";

            grid = items.Item("OBOutGrd").Specific as Grid;
            (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";
            (grid.Columns.Item("ItemName") as EditTextColumn).LinkedObjectType = "4";

            grid = items.Item("OBSelInGrd").Specific as Grid;
            (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";

            grid = items.Item("OBSelOutGr").Specific as Grid;
            (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";

            grid = items.Item("OBOpGrd").Specific as Grid;
            (grid.Columns.Item("U_OprCode") as EditTextColumn).LinkedObjectType = "4";
            (grid.Columns.Item("OperName") as EditTextColumn).LinkedObjectType = "4";

            // Both bitmap paths are resolved against the process's current working directory.
            var addImagePatch = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
            var deleteImagePath = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");

            (items.Item("AddInBtn").Specific as PictureBox).Picture = addImagePatch;
            (items.Item("AddOutBtn").Specific as PictureBox).Picture = addImagePatch;

            (items.Item("DelInBtn").Specific as PictureBox).Picture = deleteImagePath;
            (items.Item("DelOutBtn").Specific as PictureBox).Picture = deleteImagePath;

            // The form is shown before the resizer update and the delayed resize.
            form.Visible = true;

            (UIInitializator.ItemEventRegister.GetProperEvent(FormType) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

            // Waits 10 ms, then raises each dimension to at least the original XML size. For
            // example, a height of 600 against an original of 700 becomes 700, while a width of
            // 900 against 800 stays 900. All exceptions are swallowed, so a failure leaves the
            // size and tab selection as they were.
            var thr = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    int newheight = (form.Height < originalXmlHeight) ? originalXmlHeight : form.Height;
                    int newwidth = (form.Width < originalXmlWidth) ? originalXmlWidth : form.Width;
                    form.Resize(newwidth, newheight);
                    form.Freeze(false);
                    // Selects the first tab once the resize is done.
                    form.Items.Item("OBTab1").Click();
                }
                catch
                {
                }
            });
            // The thread is not joined, so InitializeForm returns before the resize runs.
            thr.Start();
        }
    }
}
