/*
 * Prepares the operation binding form once it loads. Combo boxes and grid combo columns are set to
 * show descriptions, code and name columns in the item and operation grids get link arrows, and
 * the add and delete picture buttons get their images. After the form is shown, the resize handler
 * registered for this form type is synced. A short-lived background thread then enlarges the form
 * to at least its XML size and selects the first tab. The grids fetched in the two loops are
 * released as COM objects once they are configured.
 */
using CylaLia.Core.DI.Interfaces;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.CostAccounting.Global;
using CylaLia.ProcessForce.CostAccounting.Logic._GL;
using SAPbouiCOM;
using System;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind
{
    [LoadForm("DORBEFEN_MOROpBind",@"UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml", new string[] { "DORBEFEN_MorOperDet" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ResourceCapacityPlanner)]
    public class ManufacturingOrderOperationBindForm : AbstractFormInitializer
    {
        public ManufacturingOrderOperationBindForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            var oForm = form;
            var itms = oForm.Items;

            UITools.SetExpandTypeToCombobox(oForm, "OBDirCbx");
            UITools.SetExpandTypeToCombobox(oForm, "OBPoprCbx");
            UITools.SetExpandTypeToCombobox(oForm, "OBItmCbx");

            // The grid is released in finally even if the U_PrpConType lookup fails, in which case
            // the exception still leaves InitializeForm.
            foreach (var itmId in new string[] { "OBPprpGrp" })
            {
                Grid grid = itms.Item(itmId).Specific as Grid;

                try
                {
                    ComboBoxColumn prpConType = grid.Columns.Item("U_PrpConType") as ComboBoxColumn;

                    prpConType.DisplayType = BoComboDisplayType.cdt_Description;
                    prpConType.ExpandType = BoExpandType.et_DescriptionOnly;
                }

                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                }
            }

            // The selection grids and the input/output grids may name their item type column
            // differently. "ItemType" is tried first, and if that lookup or its use fails,
            // "U_ItemType" is used.
            foreach (var itmId in new string[] { "OBSelInGrd", "OBSelOutGr", "OBInptGrd", "OBOutGrd" })
            {
                Grid grid = itms.Item(itmId).Specific as Grid;

                try
                {
                    ComboBoxColumn inClmn = grid.Columns.Item("ItemType") as ComboBoxColumn;

                    inClmn.DisplayType = BoComboDisplayType.cdt_Description;
                    inClmn.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                catch
                {
                    // Any exception from the first attempt leads here, not only a missing column.
                    // If this attempt also fails, the exception propagates after the grid is
                    // released.
                    ComboBoxColumn inClmn = grid.Columns.Item("U_ItemType") as ComboBoxColumn;

                    inClmn.DisplayType = BoComboDisplayType.cdt_Description;
                    inClmn.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                }
            }

            #region EditText links
            {
                // Each block sets linked object type "4" on code or name columns so their cells
                // show link arrows to that object.
                Grid grid = itms.Item("OBPprpGrp").Specific as Grid;

                (grid.Columns.Item("U_PrpCode") as EditTextColumn).LinkedObjectType = "4";
            }
            {
                Grid grid = itms.Item("OBInptGrd").Specific as Grid;

                (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";
                (grid.Columns.Item("ItemName") as EditTextColumn).LinkedObjectType = "4";
            }
            {
                Grid grid = itms.Item("OBOutGrd").Specific as Grid;

                (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";
                (grid.Columns.Item("ItemName") as EditTextColumn).LinkedObjectType = "4";
            }
            {
                Grid grid = itms.Item("OBSelInGrd").Specific as Grid;

                (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";
            }
            {
                Grid grid = itms.Item("OBSelOutGr").Specific as Grid;

                (grid.Columns.Item("U_ItemCode") as EditTextColumn).LinkedObjectType = "4";
            }
            {
                Grid grid = itms.Item("OBOpGrd").Specific as Grid;

                (grid.Columns.Item("U_OprCode") as EditTextColumn).LinkedObjectType = "4";
                (grid.Columns.Item("OperName") as EditTextColumn).LinkedObjectType = "4";
            }
            #endregion EditText links

            // Image paths resolve against the process's current working directory.
            string addSource = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add.bmp");
            string delSource = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del.bmp");

            (itms.Item("AddInBtn").Specific as PictureBox).Picture = addSource;
            (itms.Item("AddOutBtn").Specific as PictureBox).Picture = addSource;
            (itms.Item("DelInBtn").Specific as PictureBox).Picture = delSource;
            (itms.Item("DelOutBtn").Specific as PictureBox).Picture = delSource;

            oForm.Visible = true;

            (UIInitializator.ItemEventRegister.GetProperEvent(FormType) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(oForm);
            // The resize runs on a separate thread after a 10 ms sleep, so InitializeForm returns
            // before it happens. Any exception inside it is swallowed.
            new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(10);

                    form.Freeze(true);
                    // Each dimension only grows and never shrinks. For example, a height of 300
                    // against originalXmlHeight 450 becomes 450, while a width of 800 against
                    // originalXmlWidth 600 stays 800.
                    int newHeight = (form.Height < originalXmlHeight ? originalXmlHeight : form.Height);
                    int newWidth = (form.Width < originalXmlWidth ? originalXmlWidth : form.Width);
                    form.Resize(newWidth, newHeight);
                    form.Freeze(false);
                    // Clicking OBTab1 selects the first tab once the final size is set.
                    form.Items.Item("OBTab1").Click(BoCellClickType.ct_Regular);
                    return;
                }
                catch { }
                return;
            }).Start();
        }
    }
}
