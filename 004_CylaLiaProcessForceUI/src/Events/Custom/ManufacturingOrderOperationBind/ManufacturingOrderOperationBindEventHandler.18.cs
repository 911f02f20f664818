/*
 * Handles item events for the form named in the EnableEvent attribute. It keeps the layout sized
 * to the form's XML definition, sends clicks to panel switching and operation-grid selection
 * handling, and changes the add and delete button images before those clicks are handled. The
 * constructor builds the resize helper once, and every resize-after event reuses it.
 */
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using System.IO;
using CylaLia.Core.UI;
using CylaLia.Core;
using PostSharp.Patterns.Contracts;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Crystals;
using CylaLia.Core.DataBinding;
using static CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind.ColumnNames;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The path starts from the process's current directory, so the form XML must sit under
            // UI/Forms/Custom/ManufacturingOrderOperationBind relative to where the add-on was
            // started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (oForm.Visible)
            {
                formresizer.Resize(ref oForm);
            }
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Panel switching runs on every click, before the row-header check.
            SwitchPanel(itemEvent);
            // Only a click on the operation grid's row header counts as a selection change, not
            // clicks on its cells.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }

        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Each of the four add/delete buttons is switched to the add2 or del2 bitmap from
                // UI\Images under the current directory. Any exception from the item lookup, cast
                // or assignment is caught and discarded, leaving the image as it was.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
