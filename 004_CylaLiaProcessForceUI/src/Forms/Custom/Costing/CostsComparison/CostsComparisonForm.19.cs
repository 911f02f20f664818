/*
 * Sets up the costs-comparison form from its XML layout. InitializeForm freezes the form and binds
 * user fields from a costs-comparison document made by the factory. The finally block always shows
 * and unfreezes the form, even after an error. The nested classes group names for controls, data
 * sources, choose-from lists and the context menu, and none of them declares members.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{

    /// <summary>
    /// The attribute ties this class to its XML layout, one string identifier and two licence
    /// types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Costing, RequiredLicenceType.Full)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops redraws while the form changes. Freeze(false) in the finally
                // block must run, or the form stays frozen.
                form.Freeze(true);


                // The cast uses as, so a factory result that is not an ICostsComparison is passed
                // on as null. Because form goes by ref, the finally block acts on whatever form
                // the call leaves in the variable.
                UDFInitializator.InitializeUserFields((UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison), ref form);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user instead of rethrown, so the finally block still
                // displays the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
