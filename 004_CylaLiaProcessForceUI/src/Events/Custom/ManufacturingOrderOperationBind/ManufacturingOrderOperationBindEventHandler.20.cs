/*
 * Swaps button images before clicks, routes clicks after they occur, and re-lays out the
 * operation-binding form after resizes. The constructor loads resize data from the form's XML
 * definition into the shared formresizer field, which OnFormResizeAfter later reads. Every handler
 * rethrows unexpected exceptions unchanged, apart from image-swap errors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind"), ExtremeLogging]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Resize data is built once per handler instance; a load failure propagates out of the
            // constructor.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is resolved against the process's current working directory, so it
                // depends on where the add-on is started from.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Resizing is applied only when the form is visible; hidden forms are left
                // untouched.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Panel switching runs for every click, before the grid check.
                SwitchPanel(itemEvent);
                // Only a click on the operation grid's row-header column counts as a selection
                // change; clicks on data cells do not trigger it.
                if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                    OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Image-swap errors are swallowed so the click still proceeds, for example when
                // the item is missing or the as-cast yields null.
                try
                {
                    // Each of the four button IDs gets its own picture replaced with the add or
                    // delete bitmap from the images folder; other items are ignored.
                    if (itemEvent.ItemUID == "AddInBtn")
                        (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    else if (itemEvent.ItemUID == "AddOutBtn")
                        (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    else if (itemEvent.ItemUID == "DelInBtn")
                        (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                    else if (itemEvent.ItemUID == "DelOutBtn")
                        (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
                catch (Exception)
                {

                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
