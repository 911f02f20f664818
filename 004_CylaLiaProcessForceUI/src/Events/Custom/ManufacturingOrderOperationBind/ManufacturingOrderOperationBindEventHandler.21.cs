/*
 * Handles item events for the form named in the attribute, resizing its controls and reacting to
 * clicks. The resize layout is read from the form's XML file when the handler is constructed, so
 * it is ready before the first resize event. Before a click, the clicked add or delete picture
 * button is shown with a second image. After a click, panel switching runs for every click, and a
 * row-header click on the operation grid also runs selection handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process working directory, so the form XML must sit under
            // it.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Hidden forms are not resized.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            // Only a row-header click counts as a grid selection change; clicks on cells do not.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                OperationGridSelectionChanged(itemEvent.CurrentForm);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Any failure while swapping the image is swallowed, so the click still goes ahead.
            try
            {
                // The input and output buttons of each kind get the same image.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (form.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (form.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    (form.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (form.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
