/*
 * Handles UI events for the form bound to this handler's event id. The constructor loads a resize
 * layout from a form XML file, and resize events reapply that layout while the form is visible.
 * Clicks run panel switching and, for the operation grid, selection handling. Before a click on
 * one of the four add or delete picture buttons, the button's image is replaced with a second
 * bitmap.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using BaseForm = CylaLia.Core.UI.BaseForm;
using System;
using CylaLia.Core.UI.Events.Custom.MenuEvent;
using System.IO;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // The layout is loaded once per handler instance, so every later resize uses what is
            // read here.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current working directory at construction
                // time, so a different working directory points at a different file.
                this.formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml"));
            }
            catch (Exception ex)
            {
                // Any failure in FormResizeInfo is rethrown unchanged, so construction of the
                // handler fails with it.
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Hidden forms are skipped, so the layout is only applied to a form the user can
                // see.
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
                // Runs on every click, before the grid check below.
                SwitchPanel(itemEvent);
                // Only a click on the row header column of the operation grid counts as a
                // selection change; clicks on its cells do not.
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
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // Any failure while setting a picture is swallowed, so the click still goes ahead.
            try
            {
                // Both add buttons get one image and both delete buttons another; clicks on any
                // other item leave pictures unchanged.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }

            }
            catch
            {
            }
        }

    }
}
