/*
 * Handles item events for the manufacturing order operation bind form. The constructor loads the
 * form's resize layout from an XML file under the working directory, and every after-resize event
 * applies it while the form is visible. Every click goes to SwitchPanel, and a click on the
 * operation grid's row header also triggers a selection-change handler. Before a click, the add
 * and delete picture buttons switch to a second image.
 */
using System;
using System.IO;
using SAPbobsCOM;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using SAPbouiCOM.Framework;
using Column = SAPbouiCOM.Column;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler: ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from Environment.CurrentDirectory, so it depends on the
                // process's working directory, and any load failure propagates out of the
                // constructor.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            }
            catch (Exception excp)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Hidden forms are left alone, so the layout is applied only once the form is
                // visible.
                if ((form).Visible)
                    formresizer.Resize(ref form);
            }
            catch (Exception excp)
            {

                throw;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel runs on every click, whichever item was clicked, before the grid
                // check.
                SwitchPanel(itemEvent);

                // Only the RowsHeader column of OBOpGrd, the row selector, triggers the selection
                // handler, so clicks in data cells do not.
                if (itemEvent.ItemUID == "OBOpGrd" &&
                    itemEvent.ColUID == "RowsHeader")
                {
                    OperationGridSelectionChanged(itemEvent.CurrentForm);
                }


            }
            catch (Exception excp)
            {
                throw;
            }
        }
        
        
        
        
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Each button's image comes from UI\Images under the working directory, and
                    // the early returns stop once a button matches. Errors while setting an image
                    // are caught in the inner handler and do not stop the click.
                    if (itemEvent.ItemUID== "AddInBtn")
                    {
                        ((PictureBox)form.Items.Item("AddInBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                        return;
                    }
                    if (itemEvent.ItemUID == "AddOutBtn")
                    {
                        ((PictureBox)form.Items.Item("AddOutBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                        return;
                    }
                    if (itemEvent.ItemUID == "DelInBtn")
                    {
                        ((PictureBox)form.Items.Item("DelInBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                        return;
                    }
                    if (itemEvent.ItemUID == "DelOutBtn")
                    {
                        (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                    }
                }

                catch (Exception excp)
                {
                    
                }
                
                
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
