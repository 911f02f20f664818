/*
 * Handles item events for one SAP Business One form. On construction it loads a resize layout from
 * XML, and it reapplies that layout after each resize while the form is visible. After a click it
 * calls SwitchPanel, and a click on the row header of the operation grid also calls
 * OperationGridSelectionChanged. Before a click on one of the add or delete buttons, it swaps that
 * button's image.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.IO;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
	{
		public ManufacturingOrderOperationBindEventHandler()
		{
			// Runs during construction, so formresizer is set before any resize event reaches
			// OnFormResizeAfter.
			InitializeFormResizeInfo();
		}

		public void InitializeFormResizeInfo()
		{

			// The layout path is built from the process working directory, so it resolves only
			// when that directory holds the UI folder.
			formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");

		}

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm;
            oForm = itemEvent.CurrentForm;

            // Hidden forms are not resized; the layout is applied only while the form is shown.
            if (oForm.Visible == true)
            {
                formresizer.Resize(ref oForm);

            }

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// SwitchPanel runs on every click, before the grid check.
			SwitchPanel(itemEvent);

            // Only a click on the RowsHeader column of OBOpGrd counts as a selection change;
            // clicks on grid cells do not.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {

                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }

		}

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            PictureBox objectToChange;
            Form oForm = itemEvent.CurrentForm;
            // Any exception while swapping images is ignored, so the click goes ahead either way.
            try
            {
               
                // Add buttons get add2.bmp and delete buttons get del2.bmp, both from UI\Images
                // under the working directory.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    objectToChange = oForm.Items.Item("AddInBtn").Specific as PictureBox;
                    objectToChange.Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    objectToChange = oForm.Items.Item("AddOutBtn").Specific as PictureBox;
                    objectToChange.Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    objectToChange = oForm.Items.Item("DelInBtn").Specific as PictureBox;
                    objectToChange.Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    objectToChange = oForm.Items.Item("DelOutBtn").Specific as PictureBox;
                    objectToChange.Picture = Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
            }
            catch(Exception)
            {

            }
            
       
        }
	}
}
