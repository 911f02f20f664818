/*
 * Initializes the preferred vendors form, which is loaded from its XML definition under a licence
 * check. It creates an empty preferred vendors document only so that user-defined fields can be
 * added to the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PreferredVendors
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
    using CylaLia.ProcessForce.Packages;
    using SAPbouiCOM;
    using System;

    [LoadForm("UI/Forms/Custom/PreferredVendors/PreferredVendorsForm.xml",
                 new string[] { "PreferredVendors" }, LicenceDefinitions.PreferredVendorsLicences)]
    internal partial class PreferredVendorsForm : AbstractFormInitializer
    {
        public PreferredVendorsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The form is frozen while fields are added. The finally block unfreezes and shows
                // it even when setup fails.
                form.Freeze(true);
                API.UI.Tools.UDFInitializator.InitializeUserFields(((IPreferredVendors)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PreferredVendorsDocumentOnlyUsedForPackagingType)), ref form);
                
            }
            catch (Exception e)
            {
                // Errors are reported and displayed rather than rethrown, so the form still opens.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

    }
}
