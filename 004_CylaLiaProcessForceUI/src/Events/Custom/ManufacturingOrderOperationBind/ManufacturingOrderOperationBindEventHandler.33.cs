/*
 * Handles item events for one form type. The constructor loads resize layout from the form's XML
 * definition, and resize events re-apply it only to visible forms. Every completed click goes to
 * SwitchPanel, and a row-header click on grid OBOpGrd also calls OperationGridSelectionChanged.
 * Before a click on any of four picture buttons lands, that button's image is swapped.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.MessageBox;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Middleware.Services.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.API.Services.DataService;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOperation;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// Receives item events for forms of type DORBEFEN_MOROpBind and wires up resizing, row
    /// selection and button images.
    /// </summary>
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect is excluded from this constructor.
        /// </summary>
        [Log(AttributeExclude =true)]
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is built from the process working directory at construction time, not
            // from the assembly location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory+ "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;
            // Resize events for hidden forms are ignored.
            if (activeForm.Visible) formresizer.Resize(ref activeForm);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            // Only a click on the RowsHeader column of OBOpGrd counts as a selection change; other
            // clicks stop after SwitchPanel.
            if(itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                // Each branch sets the clicked item's Picture to add2.bmp or del2.bmp under
                // UI\Images. If the item is not a PictureBox, the cast yields null, and the empty
                // catch discards the resulting exception, so the click still proceeds.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (oForm.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture =
                    Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (oForm.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture =
                    Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    (oForm.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture =
                    Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (oForm.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture =
                    Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
