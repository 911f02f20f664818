/*
 * Opens the costed bill of materials selection criteria form, which requires a DynamicCosting
 * licence. InitializeForm only freezes the form. On failure it shows a status bar error and
 * registers the exception, and it always makes the form visible and unfreezes it afterwards. The
 * nested classes contain only constructors.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using static CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials.CostedBillOfMaterialsForm;
using CylaLia.ProcessForce.API.Library;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    /// <summary>
    /// Links this initializer to its XML layout and the CostedBomC form type.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostedBillOfMaterialsSelectionCriteria/DORBEFEN_CostedBillOfMaterialsSelectionCriteriaForm.xml", new string[] { "CostedBomC" }, RequiredLicenceType.DynamicCosting)]
    internal class CostedBillOfMaterialsSelectionCriteriaForm : AbstractFormInitializer
    {
        /// <summary>
        /// Creates new instance of the form
        /// </summary>
        /// <param name="application">SAP Application Instance</param>
        public CostedBillOfMaterialsSelectionCriteriaForm(Application application) : base(application) { }

        #region Base

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Error reporting is split in two: a status bar message built from the resource
                // key plus the exception text, and a separate registration call that does not
                // display anything itself.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an error, so the user still gets a visible, unfrozen form.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        #endregion

        #region Classes

        internal class Controls
        {
            public Controls() { }
        }
        internal partial class DataSources
        {
            public DataSources() { }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        internal partial class DataSources
        {
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        #endregion
    }
}
