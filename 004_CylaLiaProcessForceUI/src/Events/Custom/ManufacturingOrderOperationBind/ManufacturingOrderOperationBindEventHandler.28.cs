/*
 * Handles events for one form type. On construction it loads resize layout data from a form XML
 * file under the working directory, and after a resize it applies that layout to the form only
 * while it is visible. After any click it calls SwitchPanel, then reports a selection change when
 * the operation grid's row header is clicked. Before a click on one of four add or delete picture
 * buttons it swaps the button image and ignores any failure doing so.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// This handler only gets events for forms of type DORBEFEN_MOROpBind.
    /// </summary>
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler() : base()
        {
            // Resize info is built once per handler instance, and later OnFormResizeAfter calls
            // reuse it.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path depends on the current directory at construction time.
                formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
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
                // Hidden forms are skipped, so the layout is applied only while the form is shown.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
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
                // SwitchPanel runs on every click, before the grid check.
                SwitchPanel(itemEvent);
                // A row selection change is recognised only for a click in the RowsHeader column
                // of OBOpGrd.
                if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                {
                    OperationGridSelectionChanged(itemEvent.CurrentForm);
                }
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
                // This inner try swallows any failure while setting a picture, such as a missing
                // item, so the click goes on.
                try { 
                    // Add buttons get add2.bmp and delete buttons get del2.bmp, both under
                    // UI\Images in the working directory.
                    if (itemEvent.ItemUID == "AddInBtn")
                        (form.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    else if(itemEvent.ItemUID == "AddOutBtn")
                        (form.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    else if (itemEvent.ItemUID == "DelInBtn")
                        (form.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                    else if (itemEvent.ItemUID == "DelOutBtn")
                        (form.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }catch(Exception _)
                {
                    //just skip
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
