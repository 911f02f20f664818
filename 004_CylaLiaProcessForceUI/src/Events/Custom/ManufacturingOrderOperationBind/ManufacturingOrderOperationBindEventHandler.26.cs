/*
 * Handles item events for one form type. The constructor builds a layout from an XML form
 * definition, and that layout is reapplied on each resize while the form is visible. Click-after
 * events go to panel switching and, for the operation grid's row header, to a selection handler.
 * Click-before events replace the picture on four add and delete picture buttons. The constructor
 * must run before any resize event, since OnFormResizeAfter uses the layout it builds.
 */
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events;
using static CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind.ManufacturingOrderOperationBindForm;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// Binds this handler to item events of forms whose type is "DORBEFEN_MOROpBind"; other forms
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path starts from the process's current directory, so the form definition must
            // sit under UI/Forms relative to wherever the add-on was started.
            formresizer = new FormResizeInfo(
                $"{System.Environment.CurrentDirectory}\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            
        }
        
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            if (oForm.Visible)
                formresizer.Resize(ref oForm);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(itemEvent);
            // SwitchPanel runs on every click, but only a click on the RowsHeader column of
            // OBOpGrd reaches the selection handler. Clicks on grid cells do not.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                this.OperationGridSelectionChanged(itemEvent.CurrentForm);
            
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            // Any failure, such as a missing item or an item that is not a PictureBox, is
            // swallowed so the click still goes ahead.
            try
            {
                if (itemEvent.ItemUID == "AddInBtn")
                    (oForm.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(
                        System.Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                else if (itemEvent.ItemUID == "AddOutBtn")
                    (oForm.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(
                        System.Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                else if (itemEvent.ItemUID == "DelInBtn")
                    (oForm.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(
                        System.Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                else if (itemEvent.ItemUID == "DelOutBtn")
                    (oForm.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = Path.Combine(
                        System.Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
            }
            catch (System.Exception)
            {
            }
        }
    }
}
