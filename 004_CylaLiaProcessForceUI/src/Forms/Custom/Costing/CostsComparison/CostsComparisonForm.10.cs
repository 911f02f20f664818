/*
 * Registers the costs comparison form and fills it with the user-defined fields of a costs
 * comparison document when it opens. The LoadForm attribute links the form type to its XML layout,
 * the DORBEFEN_OCMP entry and two licence arguments. InitializeForm freezes the form, builds the
 * fields, reports any failure to the user, and shows and unfreezes the form even when a step
 * throws. The nested classes declare no members.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;
using System;
using IForm = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The second licence argument joins several licence types with bitwise OR.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Standard, RequiredLicenceType.Light | RequiredLicenceType.Trial | RequiredLicenceType.Partner)]
    class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application) : base(application) { }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while fields are added; the matching Freeze(false) sits
                // in finally so the form never stays frozen.
                form.Freeze(true);

                // The cast uses as, so a created object of another type reaches
                // InitializeUserFields as null; form goes by ref, so the callee may replace the
                // reference.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (Exception exc)
            {
                // The error is shown and not rethrown, so form setup goes on to the finally block.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // VisibleEx is set before unfreezing so the form appears even after a failed field
                // setup.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class DataSources
        {
            internal class UserDataSources { };
        }


        internal class ChooseFromLists { }

        internal class Controls
        {
            internal class BatchSizes
            {
                internal class Columns { };
            }
        };

        internal class ContextMenu { }

    }


}
