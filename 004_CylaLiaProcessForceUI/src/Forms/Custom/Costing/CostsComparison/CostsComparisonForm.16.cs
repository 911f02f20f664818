/*
 * Opens the costs comparison form. With the form frozen, InitializeForm builds a new costs
 * comparison document through the factory and gives it to the user-field initializer. It then
 * shows and unfreezes the form in a finally block, so the form still appears when that setup
 * throws.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Professional, RequiredLicenceType.Advanced)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The factory result is cast with as, so a document that is not an
                // ICostsComparison reaches the initializer as null. The form is passed by ref, so
                // the initializer may replace the reference that the finally block then uses.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (System.Exception ex)
            {
                // The error is registered and shown to the user, not rethrown, so the form still
                // opens.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs in finally so that a failed initialization never leaves the form
                // hidden or frozen against redraw.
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
