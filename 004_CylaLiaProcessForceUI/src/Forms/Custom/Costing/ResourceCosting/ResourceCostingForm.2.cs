/*
 * Sets up a resource costing form in the SAP Business One UI. On initialization it freezes the
 * form, adds user-defined fields taken from a resource costing document, and enables arrow-key
 * navigation in the costing matrix. It then shows and unfreezes the form even if a step failed. A
 * separate list gives the resizing logic its per-item settings.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCosting
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
    using CylaLia.ProcessForce.API.UI.Tools;
    using CylaLia.ProcessForce.UI.Forms;
    using System.Collections.Generic;

    /// <summary>
    /// Registers the form with its type identifier, XML layout file, an object code list and two
    /// licence types.
    /// </summary>
    [LoadForm(
        "DORBEFEN_RscCost",
        "UI/Forms/Custom/Costing/ResourceCosting/DORBEFEN_ResourceCostingForm.xml",
        new string[] { "DORBEFEN_CRCT" },
        RequiredLicenceType.Manufacturing, RequiredLicenceType.ControlledManufacturing)]
    internal class ResourceCostingForm : AbstractFormInitializer
    {
        public ResourceCostingForm(SAPbouiCOM.Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suspends redrawing while fields and matrix settings change; the finally
                // block always unfreezes the form, so it never stays frozen after an error.
                form.Freeze(true);

                // The document is created only so its user fields can be placed on the form; the
                // `as` cast yields null if the factory returns another type.
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                UDFInitializator.InitializeUserFields(document, ref form);

                this.SetMatrixes(form);
            }
            catch (System.Exception ex)
            {
                // Errors are shown on the status bar and logged but not rethrown, so the form is
                // still made visible.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetMatrixes(SAPbouiCOM.Form form)
        {
            var Items = form.Items;

            var Item = Items.Item("RctCstMtx");
            var Matrix = Item.Specific as SAPbouiCOM.Matrix;
            var CommonSetting = Matrix.CommonSetting;

            try
            {
                // We can user arrow keys to change the cell input
                CommonSetting.EnableArrowKey = true;
            }
            finally
            {
                // The COM wrappers are released in finally, innermost first, so they are freed
                // even if setting the flag throws.
                Memory.ReleaseComObject(CommonSetting);
                Memory.ReleaseComObject(Matrix);
                Memory.ReleaseComObject(Item);
                Memory.ReleaseComObject(Items);
            }
        }

        // Each entry names a form item by its UID; items "1" and "2" pass false, while the
        // rectangle and the costing matrix pass true for both flags.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1", false),
                new Control("2", false),

                new Control("Rectangle", true, true),

				new Control("RctCstMtx", true, true)
            };
        }
        internal class Controls
        {
            internal class Header { }

            internal class Costs
            {
                internal class Columns { }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header { }

                internal class Costs { }

                internal class OverheadCosts { }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header { }
        }

        internal class ContextMenus {}
    }
}
