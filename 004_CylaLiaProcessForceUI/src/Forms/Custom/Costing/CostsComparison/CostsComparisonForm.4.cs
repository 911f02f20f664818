/*
 * Sets up the costs comparison form when it loads. The attribute ties the form type to its layout
 * file. InitializeForm fills in user fields from a newly created costs comparison document while
 * drawing is frozen. The nested classes hold only empty constructors and further nested classes.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
    using CylaLia.ProcessForce.API.UI.Tools;
    using SAPbouiCOM;

    /// <summary>
    /// Registers form type "DORBEFEN_CostsComp" with its layout file and the "DORBEFEN_OCMP" key,
    /// listing the Professional and CostingEngine licence types.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, CylaLia.Core.Authorization.RequiredLicenceType.Professional, CylaLia.Core.Authorization.RequiredLicenceType.CostingEngine)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty string and the pf_CostsComparison object
                // type, and the as cast yields null rather than throwing if the result is not an
                // ICostsComparison. The form is passed by ref.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_CostsComparison) as ICostsComparison, ref form);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs on success and failure alike, so the form is shown and unfrozen even when
                // setup threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class BatchSizes
            {
                public BatchSizes()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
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

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
