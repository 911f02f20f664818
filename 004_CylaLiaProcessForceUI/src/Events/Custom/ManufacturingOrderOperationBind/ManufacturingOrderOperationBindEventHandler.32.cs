/*
 * Handles item events for DORBEFEN_MOROpBind forms. It loads a resize layout from the form's XML
 * definition when constructed and reapplies it after each resize of a visible form. After a click
 * it passes the event to SwitchPanel and, for a row-header click on the OBOpGrd grid, calls
 * OperationGridSelectionChanged. Before a click on one of four add or delete buttons it swaps that
 * button's picture. Every handler rethrows caught exceptions unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.SBO.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DataModel;
using CylaLia.ProcessForce.API.Items.OperationWorkCenters;
using CylaLia.ProcessForce.API.MasterFiles;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// Events are enabled only for forms of type DORBEFEN_MOROpBind.
    /// </summary>
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ManufacturingOrderOperationBindEventHandler()
        {
            // The layout is loaded once per handler instance, so formresizer must be set here
            // before OnFormResizeAfter can use it.
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Method initializes the form resize info.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from the current directory at construction time, so the
                // form definition must sit under that directory.
                formresizer = new Core.UI.Tools.FormResizeInfo(@Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// On form resize event.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                // A hidden form is skipped and keeps its layout until a later resize event finds
                // it visible.
                if (oForm.Visible)
                {
                    formresizer.Resize(ref oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// On click event.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel runs for every click on the form, before the grid check.
                SwitchPanel(itemEvent);
                // Only a click in OBOpGrd's RowsHeader column calls the selection handler; clicks
                // in other columns or items do not.
                if (((itemEvent.ItemUID == "OBOpGrd") && (itemEvent.ColUID == "RowsHeader")))
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    OperationGridSelectionChanged(oForm);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// On click before event.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // Add buttons get add2.bmp and delete buttons get del2.bmp from UI\Images
                    // under the current directory, and other items are left alone. An error while
                    // setting a picture is caught by the inner block and not rethrown.
                    if (itemEvent.ItemUID == "AddInBtn")
                    {
                        (oForm.Items.Item("AddInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    }
                    else if (itemEvent.ItemUID == "AddOutBtn")
                    {
                        (oForm.Items.Item("AddOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    }
                    else if (itemEvent.ItemUID == "DelInBtn")
                    {
                        (oForm.Items.Item("DelInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    }
                    else if (itemEvent.ItemUID == "DelOutBtn")
                    {
                        (oForm.Items.Item("DelOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    }
                }
                catch (Exception ex)
                { 
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
