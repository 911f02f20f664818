/*
 * Prepares the costs comparison form as it loads. It freezes the form, creates a costs comparison
 * document through the factory, and passes that document with the form to the user field
 * initializer. It then shows and unfreezes the form whether or not a step failed. Errors go to
 * ExceptionHandler instead of escaping the method. The nested classes declare no members.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.UI.Tools;

using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.ProceassForceFullUser, RequiredLicenceType.ProceassForceCostAccountingModuleUser)]
    class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The as cast yields null rather than throwing when the created document does not
                // implement ICostsComparison.
                global::CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as global::CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;
                UDFInitializator.InitializeUserFields(udo, ref form);

            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // This runs in finally, so the form is shown and redrawing resumes even when
                // document creation or field setup throws.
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
