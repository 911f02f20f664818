/*
 * Prepares the costs comparison screen when it opens. InitializeForm freezes the form, builds a
 * costs comparison document from the UDO factory, and lets UDFInitializator set up the user fields
 * from that document. Any exception along the way goes to ExceptionHandler and is not rethrown.
 * The finally block then always shows and unfreezes the form. The nested Controls, DataSources,
 * ChooseFromLists and ContextMenu classes each hold only an empty constructor.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Registers this screen under form type "DORBEFEN_CostsComp", tied to "DORBEFEN_OCMP", available
    /// only with a Costing or CostingExtended licence.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp","UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Costing, RequiredLicenceType.CostingExtended)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Redrawing stays suspended while the user fields below are set up.
                form.Freeze(true);
                // The `as` cast yields null when the factory's object is not an ICostsComparison.
                // The form is passed by ref, so InitializeUserFields may replace the reference.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison,ref form);
            }
            catch (System.Exception e)
            {
                // Nothing is rethrown here, so the caller of InitializeForm gets no exception from
                // this path unless the handler itself throws.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, doCatch: true, ex: e);
            }
            finally
            {
                // Runs whether or not setup failed, so the form never stays hidden or frozen, and
                // it is made visible before it is unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }
            internal class BatchSizes
            {
                public BatchSizes() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }
        internal class DataSources
        {
            public DataSources() { }
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        internal class ContextMenu
        {
            public ContextMenu() { }
        }
    }
}
