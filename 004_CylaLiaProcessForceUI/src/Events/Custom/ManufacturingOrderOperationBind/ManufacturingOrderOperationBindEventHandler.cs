/*
 * Handles item events for one form: it resizes the form from an XML layout, runs panel switching
 * and grid selection handling after clicks, and swaps button images before clicks. The constructor
 * loads the resize layout once, and each later resize of a visible form reuses it.
 */
using System;
using System.IO;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Common;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
          :base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory when the handler is
            // constructed, so it depends on the directory the add-on was started in.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
            
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel runs on every click, before the grid check.
            SwitchPanel(itemEvent);
            // Only a click in the row-header column of grid OBOpGrd counts as a selection change;
            // clicks on ordinary cells are ignored here.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Any exception, such as a missing item or image, is swallowed so the click goes on.
            try
            {
                // Each add or delete button gets its "2" bitmap before the click is handled;
                // nothing in this handler sets the image back.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    ((PictureBox)form.Items.Item("AddInBtn").Specific).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\add2.bmp");

                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    ((PictureBox)form.Items.Item("AddOutBtn").Specific).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    ((PictureBox)form.Items.Item("DelInBtn").Specific).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\del2.bmp");

                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    ((PictureBox)form.Items.Item("DelOutBtn").Specific).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
            }
            catch (Exception) 
            { 
                
            }
        }
    }
}
