/*
 * Handles item events for the form named in the EnableEvent attribute. At construction it loads
 * layout data from a form XML file under the current working directory, and resize events reapply
 * that layout. Clicks go to panel switching and to operation-grid selection handling. Just before
 * a click is processed, the four add and delete picture buttons get a new image.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.CFL;
using CylaLia.Core.UI.Events.Data;
using CylaLia.Core.UI.Events.Menu;
using CylaLia.Core.UI.Events.Search;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.ManufacturingOrders;
using CylaLia.ProcessForce.API.MasterData;
using CylaLia.ProcessForce.API.Query;
using NLog;
using System;
using System.IO;
using CylaLia.Core.SystemObjects;
using CylaLia.Core.UI.Events.Menu.SystemMenu;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.Core.UI.WinForms;
using CylaLia.Core.UI.WinForms.GridObjectModel;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.UI.CustomObjectModel;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Resources;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Removed.MachineProcessLoggerForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Runs in the constructor so formresizer exists before any resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory as it stands when the handler is
            // constructed, so a different working directory resolves to a different XML file.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\" + @"UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var SourceForm = itemEvent.CurrentForm;
            // Hidden forms are skipped, and only a visible form has its layout reapplied.
            if (SourceForm.Visible)
                formresizer.Resize(ref SourceForm);
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel runs on every click, before the grid check.
            this.SwitchPanel(itemEvent);
            // Only a click on the RowsHeader column of OBOpGrd counts as a selection change, so
            // clicks on its data cells do not call OperationGridSelectionChanged.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                this.OperationGridSelectionChanged(itemEvent.CurrentForm);
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

            var form = itemEvent.CurrentForm;
            // Any exception from the item lookup, the PictureBox cast or the image assignment is
            // discarded, so the click still goes ahead with the old picture.
            try
            {
                // Add buttons get add2.bmp and delete buttons get del2.bmp from UI\Images, while
                // clicks on any other item change nothing here.
                if (itemEvent.ItemUID == "AddInBtn")
                    ((PictureBox)form.Items.Item("AddInBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                else if (itemEvent.ItemUID == "AddOutBtn")
                    ((PictureBox)form.Items.Item("AddOutBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                else if (itemEvent.ItemUID == "DelInBtn")
                    ((PictureBox)form.Items.Item("DelInBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                else if (itemEvent.ItemUID == "DelOutBtn")
                    ((PictureBox)form.Items.Item("DelOutBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");

            }
            catch (Exception)
            {
            }

        }

    }

}
