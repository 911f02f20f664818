/*
 * Sets up the resource costing form, which the LoadForm attribute ties to its XML layout, one
 * object id and two licence types. On init, with the form frozen, it creates a resource costing
 * document to fill the form's user-defined fields, then turns on arrow-key navigation in the cost
 * matrix. Any failure is shown on the status bar and passed to the exception handler.
 * GetScalingData lists the controls that take part in resizing.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Tools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCosting
{

    [LoadForm("DORBEFEN_RscCost",
        "UI/Forms/Custom/Costing/ResourceCosting/DORBEFEN_ResourceCostingForm.xml",
        new[] {"DORBEFEN_CRCT"},
        RequiredLicenceType.CostAccounting,
        RequiredLicenceType.FinOffline)]
    class ResourceCostingForm : AbstractFormInitializer
    {
        internal class Controls
        {
            internal class Header
            {
            }

            internal class Costs
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class Costs
                {
                }

                internal class OverheadCosts
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }

        internal class ContextMenus
        {
        }

        public ResourceCostingForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while fields and matrix settings change;
                // the finally block always unfreezes it and makes it visible, even when setup
                // fails.
                form.Freeze(true);
                // The document is cast with "as", so a result that is not an IResourceCosting
                // arrives as null; the form is passed by ref to the initializer.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.RESOURCE_COSTING) as API.Documents.Costing.ResourceCosting.IResourceCosting, ref form);
                SetMatrixes(form);
            }
            catch (System.Exception exception)
            {
                // Only the exception message goes into the status bar text; the handler receives
                // the full exception.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",
                    new object[] {exception.Message});
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Goes from the form's items to the RctCstMtx item, its Matrix and that matrix's common
        // settings, and releases each COM object in reverse order of acquisition, even when the
        // setting throws.
        private void SetMatrixes(Form form)
        {
            var items = form.Items;
            var item = items.Item("RctCstMtx");
            var matrix = item.Specific as Matrix;
            var commonSetting = matrix.CommonSetting;
            try
            {
                commonSetting.EnableArrowKey = true;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(commonSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // RctCstMtx is the same matrix that SetMatrixes configures.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1", false),
                new Control("2", false),
                new Control("Rectangle", true, true),
                new Control("RctCstMtx", true, true),
            };
        }
    }
}
