/*
 * Sets up the operation input/output property form the same way. The attribute binds its XML
 * layout and requires both the inventory and production cost center licences. InitializeForm
 * builds an empty property document and copies its user-defined fields onto the form.
 */
using System;
using CylaLia.Core.Mathematics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.TouchDevice;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationIOProperty
{
    [LoadForm("DORBEFEN_OIOP_CODE", "UI/Forms/Custom/OperationIOProperty/DORBEFEN_OperationIOPropertyForm.xml", new[] { "DORBEFEN_18" },
        RequiredLicenceType.DORBEFEN_INVENTORY_LICENCE, RequiredLicenceType.DORBEFEN_PRODUCTION_COST_CENTER_LICENCE)]
    internal class OperationIOPropertyForm : AbstractFormInitializer
    {
        public OperationIOPropertyForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The form is passed by ref, so the initializer may replace the reference. A
                // factory result that is not IOperationInOutProperty arrives as null.
                API.UI.Tools.UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInputOutputProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty, ref form);
            }
            catch (Exception ex)
            {
                // Exceptions are not swallowed; they are handed to the base class's
                // RethrowException.
                RethrowException(ex);
            }
        }
    }
}
