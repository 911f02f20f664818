/*
 * Sets up the DORBEFEN_18 form: it creates an operation input/output property document through the
 * UDO factory and passes it, with the form by reference, to UDFInitializator.InitializeUserFields,
 * while a private helper checks whether an item ID exists on the form.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationIOProperty
{
    /// <summary>
    /// Loads the layout for form type DORBEFEN_18 and passes the licence types it depends on.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/OperationIOProperty/DORBEFEN_OperationIOPropertyForm.xml", new string[] { "DORBEFEN_18" }, RequiredLicenceType.PPT_PRODOKSY, RequiredLicenceType.PPT_BASE)]
    class OperationIOPropertyForm : AbstractFormInitializer
    {
        public OperationIOPropertyForm(Application application) : base(application)
        {
        }
      
        public override void InitializeForm(Form form)
        {


            // The "as" cast yields null if the factory returns an object that does not implement
            // IOperationInOutProperty.
            UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OperationIOProperty) as IOperationInOutProperty), ref form);
           
        }

        // Walks the form's items and compares each UniqueID exactly and case-sensitively; it stops
        // at the first match, and a form with no items gives false.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            var result = false;
            var iterator = form.Items.GetEnumerator();
            while (iterator.MoveNext())
            {
                if (((Item) iterator.Current).UniqueID == uniqueId)
                {
                    result = true;
                    break;
                }

            }

            return result;
        }
    }
}
