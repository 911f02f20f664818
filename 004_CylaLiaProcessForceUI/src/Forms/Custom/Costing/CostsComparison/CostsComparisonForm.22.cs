/*
 * Initializes the costs comparison form. Under a freeze, it creates a costs comparison document
 * through Factory.UdoFactoryClass. It hands that document, cast to ICostsComparison, to
 * UDFInitializator so that user fields are set up on the form. Errors are registered and
 * displayed, and the form is shown and unfrozen in finally either way.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Registers this initializer for the DORBEFEN_OCMP form type; the form loads only when both the
    /// ProcessForce and Costing licences are present.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Costing)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The cast uses as, so an object that is not ICostsComparison is passed on as null
                // instead of raising InvalidCastException. The form goes by ref, so
                // InitializeUserFields can replace the reference used in finally.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison, ref form);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Because this runs in finally, the form opens even when creating the document or
                // setting up user fields fails.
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
