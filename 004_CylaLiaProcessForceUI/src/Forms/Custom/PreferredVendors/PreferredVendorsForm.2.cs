/*
 * Sets up the preferred vendors form, which the LoadForm attribute binds to an XML layout and form
 * type "PreferredVendors" and allows only with both the MRP and base licence types. InitializeForm
 * freezes the form and adds user-defined fields taken from a newly created preferred vendors
 * document. It reports any error and then shows and unfreezes the form. The nested Controls,
 * DataSources and ChooseFromLists classes declare no members here.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PreferredVendors
{
    [LoadForm("UI/Forms/Custom/PreferredVendors/PreferredVendorsForm.xml", new string[] { "PreferredVendors" }, RequiredLicenceType.ProductionManagementMRP, RequiredLicenceType.BaseProcessForce)]
    internal partial class PreferredVendorsForm : AbstractFormInitializer
    {
        public PreferredVendorsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) is paired with Freeze(false) in the finally block, so the form is
                // unfrozen even when field setup throws.
                form.Freeze(true);
                // The document is created with an empty key, and the form is passed by reference
                // to the field initializer.
                API.UI.Tools.UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tPreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors, ref form);


            }
            catch (global::System.Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form is shown from the finally block, so it still appears after a failed
                // initialization.
                form.VisibleEx = true;

                form.Freeze(false);
            }
        }


        internal partial class Controls
        {
            internal partial class Header
            {
            }

            internal partial class Rows
            {
                internal partial class Columns
                {
                }
            }
        }


        internal partial class DataSources
        {
            internal partial class UserDataSources
            {
                internal partial class Header
                {
                }

                internal partial class Rows
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
