/*
 * Prepares the MES inspection point form as it opens. With the form frozen, it creates an
 * IMESInspectionPoint document through UdoFactoryClass and hands it with the form to
 * UDFInitializator.InitializeUserFields. It then sets the MIPTypeCmb and DirectnCmb combo boxes to
 * show descriptions. Errors are registered and displayed rather than thrown, and the form is shown
 * and unfrozen in the finally block. The combo helper holds the form's Items collection for its
 * whole run and releases each item and combo box it fetches in its own finally block.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    using System;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core.Forms;
    using CylaLia.ProcessForce.API.Core.Records.Def;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint.Lines;
    using CylaLia.ProcessForce.API.UI.Tools;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.WorkCenter;
    using SAPbobsCOM;
    using SAPbouiCOM;
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/MESInspectionPoint/MESInspectionPointForm.xml", new string[] { "MESInspectionPoint" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.PlantMaintenance)]
    class MESInspectionPointForm : AbstractFormInitializer
    {
        public MESInspectionPointForm(SAPbouiCOM.Application application)
            : base(application)
        { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is made from the name and object type MESInspectionPoint and is
                // used in this method only as the source for user field setup.
                IMESInspectionPoint mesInspectionPoint = API.Core.Factory.UdoFactoryClass.CreateDocument("MESInspectionPoint",API.Core.ObjectTypes.MESInspectionPoint);
                // Because form is passed by ref, InitializeUserFields can replace it, and
                // InitializeComboBoxes and the finally block then work on the form it leaves.
                UDFInitializator.InitializeUserFields(mesInspectionPoint, ref form);

                InitializeComboBoxes(form);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void InitializeComboBoxes(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            // The outer try releases items even when a lookup or cast below throws.
            try
            {
                var item = items.Item("MIPTypeCmb");
                var type = item.Specific as ComboBox;
                try
                {
                    type.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(type);
                    Memory.ReleaseComObject(item);
                }

                // item and type are reused after release, each now holding a freshly fetched COM
                // object.
                item = items.Item("DirectnCmb");
                type = item.Specific as ComboBox;
                try
                {
                    type.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(type);
                    Memory.ReleaseComObject(item);
                }

                var lst = new System.Collections.Generic.List<string> { "MIPTypeCmb",
                    "DirectnCmb"};

                // Each control ID in lst gets its own item and combo box, and both are released
                // before the next ID.
                lst.ForEach(_ => {
                    var cmb = items.Item(_);
                    var cb = cmb.Specific as ComboBox;
                    try
                    {
                        cb.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cb);
                        Memory.ReleaseComObject(cmb);
                    }
                });
            }
            finally
            {
                Memory.ReleaseComObject(items);

            }
        }
        internal class Controls
        {
            internal class Header
            { }
        }
        internal class ChooseFromLists
        {
            internal class Header
            { }
        }
        internal class ContextMenu
        {
        }
        internal class DataSources
        {
            internal class UserDataSources
            { }
        }
    }
}
