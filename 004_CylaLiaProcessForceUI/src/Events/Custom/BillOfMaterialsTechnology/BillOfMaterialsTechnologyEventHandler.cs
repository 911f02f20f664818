/*
 * Sets up the handler for the "DORBEFEN_OBOMTech" event by preparing resize state on construction:
 * empty resize and validation lists, form layout data loaded from an XML file, and a helper for
 * restoring the form.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        private List<ItemResizeInfo> resizeinformation;
        #region Constructor

        public BillOfMaterialsTechnologyEventHandler()

        {
            isFormResizedForInitialization = true;
            resizeinformation = new List<ItemResizeInfo>();
            ItemsToValidate = new List<string>();
            // If loading the layout file throws, construction fails before the restore helper is
            // created.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        #endregion Constructor

        #region Methods

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path depends on the process's current working directory, not the assembly
                // location.
                formresizer = new FormResizeInfo(@Environment.CurrentDirectory + @"\UI\Forms\Custom\BillOfMaterialsTechnology\DORBEFEN_BillOfMaterialsTechnologyForm.xml");
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace intact.
                throw;
            }
        }

        #endregion Methods
    }
}
