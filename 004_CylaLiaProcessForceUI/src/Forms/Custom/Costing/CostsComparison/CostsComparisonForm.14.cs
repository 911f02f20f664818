/*
 * Registers the costs-comparison screen with the form loader through its attribute, and adds
 * user-defined fields to the form while it is frozen. InitializeForm builds a costs-comparison
 * document through the UDO factory and passes it, with the form, to UDFInitializator. Whether that
 * succeeds or throws, the form ends up visible and unfrozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    using System;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.UI.Tools;

    using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;

    using SAPbouiCOM;

    /// <summary>
    /// Binds this class to form type "DORBEFEN_CostsComp"; the licence types are passed by position
    /// here, not by name as in the overhead-cost screens.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] {
    "DORBEFEN_OCMP"},
        RequiredLicenceType.ProductionAndCosting, RequiredLicenceType.Automotive)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {

        public CostsComparisonForm(Application application)
          : base(application)
        {
        }

        // Controls, DataSources, ChooseFromLists, ContextMenu and their nested classes declare
        // nothing here but a public parameterless constructor each.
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

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraw while fields are added, and the finally block always
                // releases it, so a failure cannot leave the form frozen.
                form.Freeze(true);
                // The new document is cast with as, so an object that does not implement
                // ICostsComparison reaches InitializeUserFields as null. The form is passed by
                // ref.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison, ref form);
            }
            catch (Exception exception)
            {
                // The error is registered and shown, not rethrown, so InitializeForm returns
                // normally to its caller even after a failure.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // This runs after success and failure alike, so the form is displayed even when
                // field setup threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
    }
}
