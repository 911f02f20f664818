/*
 * Opens the costs comparison form, whose form id, XML layout and licence requirements are given as
 * LoadForm attribute arguments. InitializeForm freezes the form, creates a costs comparison
 * document through the UDO factory, and hands it to the user-field initializer to set up user
 * fields on the form. Any exception is reported through the exception handler, and the finally
 * block always shows and unfreezes the form. The nested classes are empty containers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Professional, RequiredLicenceType.CostingExtended)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The form is frozen while it is changed, and the finally block pairs this with
                // Freeze(false) so the form is not left frozen after a failure.
                form.Freeze(true);

                // The `as` cast yields null instead of throwing if the factory result is not an
                // ICostsComparison. The form is passed by ref, so the finally block works on
                // whatever reference the initializer leaves in it.
                API.UI.Tools.UDFInitializator.InitializeUserFields(API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptCostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison, ref form);
            }
            catch (Exception ex)
            {
                // The exception is reported instead of rethrown, so the finally block still runs
                // and the form opens.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
