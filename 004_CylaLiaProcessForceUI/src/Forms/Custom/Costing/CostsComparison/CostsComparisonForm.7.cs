/*
 * Sets up the costs comparison form as it loads. InitializeForm freezes the form, has
 * UDFInitializator add user fields taken from a newly created costs comparison document, then
 * shows and unfreezes the form even if that step throws. The nested classes declare no members.
 */
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml",
      new[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Advanced, RequiredLicenceType.CostingBasic)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The form is passed by ref, so the initializer may hand back a different form
                // object, and the finally block then acts on that returned reference.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (System.Exception ex)
            {
                // The error is reported here and not rethrown, so the caller never sees it and the
                // form is still made visible.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, ex: ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class BatchSizes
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
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
