/*
 * Handles item events for the form registered under DORBEFEN_MOROpBind. The constructor loads
 * layout data from a form XML file into the shared formresizer field, and OnFormResizeAfter
 * reapplies that layout. Clicks are passed to SwitchPanel and, on the operation grid's row header,
 * to operation selection handling. Before a click on one of four add or delete picture buttons,
 * that button's bitmap is swapped.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using SAPbobsCOM;
using SAPbouiCOM;
using System.IO;
using CylaLia.Core.UI.Forms.UDO;
using CylaLia.ProcessForce.Codes.ManufacturingOrder;
using CylaLia.ProcessForce.Codes.Finalization;
using CylaLia.ProcessForce.Codes.AdditionalCosts;
using CylaLia.ProcessForce.Codes.BillOfOperation.BillOfResources;
using CylaLia.Core.UI.Mapping;
using CylaLia.ProcessForce.Codes.CostAccounting;
using CylaLia.ProcessForce.Codes.ManufacturingOrder.Models;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind.Helpers;
using static CylaLia.ProcessForce.UI.PFTools;
using System.Security.Cryptography.X509Certificates;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Runs in the constructor so formresizer is set before any resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process working directory, so the XML is found only
                // when that directory holds the UI folder; a load failure propagates out of the
                // constructor.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                // Hidden forms are not resized; the layout is applied only while the form is
                // visible.
                if (oForm.Visible)
                    formresizer.Resize(ref oForm);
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
                // SwitchPanel runs for every click on the form, before the grid check.
                SwitchPanel(itemEvent);
                // Only a click on the row header column of OBOpGrd counts as a selection change;
                // clicks on data cells do not trigger it.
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
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                // Errors while setting a picture are swallowed by the inner catch, so a missing
                // item or image never blocks the click.
                try
                {
                    // Add buttons get add2.bmp and delete buttons del2.bmp, both under UI\Images
                    // in the working directory.
                    if (itemEvent.ItemUID == "AddInBtn")
                        (oForm.Items.Item("AddInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    else if (itemEvent.ItemUID == "AddOutBtn")
                        (oForm.Items.Item("AddOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    else if (itemEvent.ItemUID == "DelInBtn")
                        (oForm.Items.Item("DelInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    else if (itemEvent.ItemUID == "DelOutBtn")
                        (oForm.Items.Item("DelOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");

                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                // The outer handler only rethrows, so an error from reading CurrentForm reaches
                // the caller unchanged.
                throw;
            }
        }


    }
}
