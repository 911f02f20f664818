/*
 * Initializes the operation in/out property form. It creates an empty operation in/out property
 * document through the factory and hands it, with the form, to UDFInitializator to set up
 * user-defined fields. A private helper checks whether an item ID exists on a form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationIOProperty
{
    [LoadForm("UI/Forms/Custom/OperationIOProperty/DORBEFEN_OperationIOPropertyForm.xml", new[] { "DORBEFEN_18" },
        ProcessForceRequiredLicenceType.ProductionControl, RequiredLicenceType.PROCESSFORCE)]
    internal class OperationIOPropertyForm : AbstractFormInitializer
    {
        public OperationIOPropertyForm(SAPbouiCOM.Application application)
            : base(application)
        { }

        #region Form Initialization
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            IOperationInOutProperty OperationPropertyUiUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;

            // The form goes by ref, so the initializer can replace the form reference held here.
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
