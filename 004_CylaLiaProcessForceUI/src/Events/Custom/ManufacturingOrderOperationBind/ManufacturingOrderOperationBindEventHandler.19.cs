/*
 * Handles item events for the form bound to event id "DORBEFEN_MOROpBind". The constructor loads
 * resize layout data from the form's XML definition, and that data is reused on every resize.
 * After a click, the handler switches panels and reacts when a row header in the operation grid is
 * clicked. Before a click on one of four add or delete buttons, it sets that button's image.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind.Addin;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Runs in the constructor so that formresizer exists before the first resize event
            // arrives.
            InitializeFormResizeInfo();
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The path depends on the process working directory, so a different start folder
            // breaks loading the layout.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Hidden forms are skipped, and their layout is left unchanged until a later resize.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs on every click, before the grid check below.
            SwitchPanel(itemEvent);
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }
        [Log]
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // A missing item, or one that is not a PictureBox (the cast then gives null), throws
            // here; the empty catch swallows it, so the click still goes ahead.
            try
            {
                if (itemEvent.ItemUID == "AddInBtn")
                    (form.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                else if (itemEvent.ItemUID == "AddOutBtn")
                    (form.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                else if (itemEvent.ItemUID == "DelInBtn")
                    (form.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                else if (itemEvent.ItemUID == "DelOutBtn")
                    (form.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
            }
            catch (Exception)
            {
            }
        }
    }
}
