/*
 * Handles item events for the manufacturing order operation bind form. On construction it builds a
 * resizer from a layout XML file. After each resize it applies that layout to the form if the form
 * is visible. Clicks are routed to panel switching and operation grid selection, and the add and
 * delete buttons get a new picture before a click is handled.
 */
using CylaLia.Core.UI.Events.ApplicationEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core2.Data;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Helpers.Extensions;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Custom;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using SAPbouiCOM;
using System;
using System.IO;
using System.Data.SqlClient;
using CylaLia.Core2.Objects.Collections;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [LogAll]
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler: ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Loading the layout here means formresizer is set before any resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Initialises formResizeInfo for the form opened by this event handler.
        /// On Form Resize all elements will be resized according to loaded xml file data.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The path is built from the current working directory, so the XML file is found only
            // when the process runs from the folder that holds the UI directory.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        #region AppEvent

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // A hidden form is not resized.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                // throw; rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel runs on every click, before the grid check.
                SwitchPanel(itemEvent);

                // Only a click on the row header column of the OBOpGrd grid counts as a selection
                // change; a click on a data cell does not.
                if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                    OperationGridSelectionChanged(itemEvent.CurrentForm);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Errors while swapping a button image are caught and ignored, so a missing item
                // or bitmap does not stop the click.
                try
                {
                    // Add buttons get add2.bmp and delete buttons get del2.bmp; a click on any
                    // other item leaves every picture unchanged.
                    if (itemEvent.ItemUID == "AddInBtn")
                    {
                        (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    }
                    else if (itemEvent.ItemUID == "AddOutBtn")
                    {
                        (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                    }
                    else if (itemEvent.ItemUID == "DelInBtn")
                    {
                        (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                    }
                    else if (itemEvent.ItemUID == "DelOutBtn")
                    {
                        (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                    }
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
