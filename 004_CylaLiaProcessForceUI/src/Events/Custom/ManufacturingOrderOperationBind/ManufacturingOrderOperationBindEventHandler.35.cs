/*
 * Handles item events for the manufacturing order operation bind form, which the attribute enables
 * by its form type. The constructor loads the form's resize layout once, and after each resize
 * that layout is applied to the form. After a click, the handler calls SwitchPanel, then refreshes
 * on operation-grid row selection. Before a click, the add and delete picture buttons get a
 * replacement image.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Collections;
using CylaLia.ProcessForce.API.DataObjectFacade;
using CylaLia.ProcessForce.API.DataObjectFacade.Data;
using CylaLia.ProcessForce.UI.UICore;
using DlhSoft.Windows.PertChart;
using SAPbouiCOM;
using System;
using System.IO;
using Data = CylaLia.ProcessForce.API.DataObjectFacade.Data;
using Event = CylaLia.Core.UI.Events;
  
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : Event.ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            // The layout file is found relative to the process's current working directory, so the
            // add-on must run with that directory set to its install folder.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }
        public override void OnFormResizeAfter(string FormUID, ref Event.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        public override void OnClickAfter(string FormUID, ref Event.PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            // A click in the RowsHeader column of the operations grid is a row selection, so only
            // then is the selection handler run.
            if(itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }
        public override void OnClickBefore(string FormUID, ref Event.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Any failure while loading an image, such as a missing file, is swallowed so the
            // click itself still goes ahead.
            try
            {
                // Each branch returns because only one item UID can match; the last branch needs
                // no return.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory,"UI\\Images\\add2.bmp");
                    return;
                }
                if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    return;
                }
                if (itemEvent.ItemUID == "DelInBtn")
                {
                    (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    return;
                }
                if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
            }
            catch (Exception) { }
        }
    }
}
