/*
 * Handles item events for the form enabled under "DORBEFEN_MOROpBind". The constructor loads the
 * form's resize layout from XML, and resize events reapply that layout. Clicks route to panel
 * switching and operation-grid selection handling. Before a click on one of the add or delete
 * picture buttons, that button's bitmap is swapped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System.IO;
using CylaLia.ProcessForce.Infrastructure;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
  
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        #region ctor
        public ManufacturingOrderOperationBindEventHandler()
        {
            this.InitializeFormResizeInfo();
        }
        #endregion
        [LogMethod(MessageExecutionTime=false)]
        public void InitializeFormResizeInfo()
        {
            // The layout path is relative to the working directory at construction time, so a
            // different current directory points at a different XML file.
            string directory = Environment.CurrentDirectory;
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(directory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }
        [LogMethod(MessageExecutionTime = false)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Resizing happens only for visible forms.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        [LogMethod(MessageExecutionTime = false)]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Panel switching runs on every click, before the grid check.
            SwitchPanel(itemEvent);

            // Selection handling fires only for clicks on the row header of the operation grid.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }
        [LogMethod(MessageExecutionTime = false)]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {

                // Each branch returns after its swap, so only one button is handled per click.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (form.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    return;
                }

                if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (form.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    return;
                }

                if (itemEvent.ItemUID == "DelInBtn")
                {
                    (form.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                    return;
                }
                // If an item is missing or is not a PictureBox, the cast gives null, and the
                // exception is caught and ignored.
                if (itemEvent.ItemUID == "DelOutBtn")
                    (form.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");

            }
            catch (Exception ex)
            {
            }
        }


    }
}
