/*
 * Initializes the operation property form. It creates an empty operation property document through
 * the factory and passes it, with the form, to UDFInitializator to set up user-defined fields. A
 * private helper checks whether an item ID exists on a form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationProperty
{
    [LoadForm("UI/Forms/Custom/OperationProperty/DORBEFEN_OperationPropertyForm.xml", new[] { "DORBEFEN_16" },
        RequiredLicenceType.ProductionControl, RequiredLicenceType.PROCESSFORCE)]
    internal class OperationPropertyForm : AbstractFormInitializer
    {
        public OperationPropertyForm(SAPbouiCOM.Application application)
            : base(application)
        { }

        #region Form Initialization
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            IOperationProperty OperationPropertyUiUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationProperty) as IOperationProperty;

            // The form is passed by ref, so InitializeUserFields may replace this method's form
            // reference.
            UDFInitializator.InitializeUserFields(OperationPropertyUiUdo, ref form);
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Function checks if the control exists on the form
        /// </summary>
        /// <param name="uniqueId">Control uniqueId</param>
        /// <returns>Returns true if the control with uniqueId exists on the form, false if control doesn't exists</returns>
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            // Linear scan of form.Items with a plain enumerator. It stops at the first item whose
            // UniqueID equals the argument exactly, using case-sensitive string equality, and
            // returns false when none match.
            bool objectIsAlive = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((SAPbouiCOM.Item)enumerator.Current).UniqueID == uniqueId)
                {
                    objectIsAlive = true;
                    break;
                }
            }
            return objectIsAlive;
        }

        #endregion
    }
}
