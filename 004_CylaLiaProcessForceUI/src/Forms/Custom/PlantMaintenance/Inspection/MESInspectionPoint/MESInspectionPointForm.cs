/*
 * Prepares the MES inspection point form when it opens. With redraw frozen, it creates an MES
 * inspection point document object and passes it with the form to UDFInitializator to set up user
 * fields. It then makes the header's inspection type and direction combo boxes show descriptions
 * only. Errors are reported through ExceptionHandler, and the form is made visible and unfrozen in
 * every case.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Reports;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// Binds this initializer to its form key, XML layout and the two required licence types
    /// listed.
    /// </summary>
    [LoadForm("DORBEFEN_MESInspPoint", "UI/Forms/Custom/PlantMaintenance/Inspection/MESInspectionPoint/MESInspectionPointForm.xml", new String[] { "MESInspectionPoint" }, RequiredLicenceType.PF_Plant_Maintenance, RequiredLicenceType.PF_Base_Application)]
    class MESInspectionPointForm : AbstractFormInitializer
    {
        public MESInspectionPointForm(SAPbouiCOM.Application application) : base(application) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document object is passed only to the next call and is not used afterwards
                // in this method.
                IMESInspectionPoint inspectionPoint = UdoFactoryClass.CreateDocument("", ObjectTypes.MESInspectionPoint);
                // The form is passed by ref, so InitializeComboBoxes and the finally block work on
                // whatever form reference this call leaves in the variable.
                UDFInitializator.InitializeUserFields(inspectionPoint, ref form);
                InitializeComboBoxes(form);
            }
            catch (Exception ex)
            {
                // Any failure is reported here instead of reaching the caller, and the later steps
                // are skipped.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Looks up each header combo box by UID and sets it to show the description of the
        // selected valid value instead of the stored value.
        private void InitializeComboBoxes(SAPbouiCOM.Form form)
        {
            using (Items items = form.Items)
            {
                using (Item item = items.Item(Controls.Header.PlantMaintenanceInspectioTypeCMB))
                using (ComboBox cb = item.Specific)
                    cb.ExpandType = BoExpandType.et_DescriptionOnly;

                using (Item item = items.Item(Controls.Header.CMDirectionCMB))
                using (ComboBox cb = item.Specific)
                    cb.ExpandType = BoExpandType.et_DescriptionOnly;

                foreach (var itemId in new List<string>() { Controls.Header.PlantMaintenanceInspectioTypeCMB, Controls.Header.CMDirectionCMB })
                    using (Item item = items.Item(itemId))
                    using (ComboBox cb = item.Specific)
                        cb.ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }
        // Holds the header item UIDs looked up by InitializeComboBoxes; they must match the UIDs
        // on the form or the lookups fail.
        internal class Controls
        {
            public Controls()
            {
            }
            internal class Header
            {
                public const string PlantMaintenanceInspectioTypeCMB = "MIPTypeCmb";
                public const string CMDirectionCMB = "DirectnCmb";

                public Header()
                {
                }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
            internal class Header
            {
                public Header()
                {
                }
            }
        }
        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
        internal class DataSources
        {
            public DataSources()
            {
            }
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
