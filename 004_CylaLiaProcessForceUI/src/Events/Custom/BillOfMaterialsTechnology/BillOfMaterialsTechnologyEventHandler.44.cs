/*
 * Sets up a form event handler whose constructor prepares resize and validation state and loads
 * resize layout from an XML file under the process working directory.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using System;
    using System.Collections.Generic;
    using Core.UI.Attributes;
    using Core.UI.Events;
    using Core.UI.Tools;
    using CylaLia.ProcessForce.Tools;

    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public BillOfMaterialsTechnologyEventHandler()
        {
            isFormResizedForInitialization = true;
            resizeinformation = new List<ItemResizeInfo>();
            ItemsToValidate = new List<string>();
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The path depends on Environment.CurrentDirectory when this runs, so a changed
            // working directory makes it point somewhere else.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\BillOfMaterialsTechnology\DORBEFEN_BillOfMaterialsTechnologyForm.xml");
        }
    }
}
