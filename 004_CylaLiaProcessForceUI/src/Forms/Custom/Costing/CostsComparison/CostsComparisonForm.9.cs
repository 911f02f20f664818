/*
 * Prepares the costs comparison form when it opens. It freezes the form, then fills in
 * user-defined fields from a costs comparison document made by the factory. A finally block then
 * shows and unfreezes the form, so both happen even after an error. Errors are shown to the user
 * and not rethrown.
 */
using System;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.Helpers.Messages;
    using SAPbouiCOM;
    using CylaLia.Core.DI.Database;
    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Aspects;
    

    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" }, RequiredLicenceType.CostAccounting, RequiredLicenceType.Document)]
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
                // A document with an empty code is built only to serve as the field source. If it
                // does not implement ICostsComparison, the cast gives null. Because the form is
                // passed by ref, the callee may replace it, and finally then acts on that form.
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isForeignLanguage: true, ex: ex);
            }

            finally
            {
                // This runs whether or not setup failed, so the form is never left hidden or
                // frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal new class Controls
        {
            internal class BatchSizes
            {
            
                internal class Columns
                {
                }
            }
        }

        internal new class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal new class ChooseFromLists
        {
        }

        internal new class ContextMenu
        {
        }
    }
}
