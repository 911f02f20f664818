/*
 * Prepares the inventory register screen. It creates an empty inventory register document and
 * loads the form's contents into it through UIUDOBean.LoadFromForm. Any error goes to the status
 * bar and the exception handler, and the form is then shown and unfrozen. The nested classes have
 * no members.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.InventoryRegistry
{
    /// <summary>
    /// Registers form type "DORBEFEN_OIRG" and requires the ProcessForceBase licence; this path
    /// uses forward slashes.
    /// </summary>
    [LoadForm("UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml",
    new string[] {
            "DORBEFEN_OIRG"
    },
    RequiredLicenceType.ProcessForceBase)]
    class InventoryRegistryForm : AbstractFormInitializer
    {
        public class Controls
        {
            
        }

        public class DataSources
        {
            public class DataTables
            {

            }

            public class DbDataSources
            {

            }
            public class UserDataSources
            {

            }
        }

        public class ChooseFromLists
        {

        }
        
        public class ContextMenuItems
        {

        }

        public InventoryRegistryForm(Application application) : base(application)
        {
        }

        // Errors are caught rather than rethrown, so a failed load still leaves a visible,
        // unfrozen form.
        public override void InitializeForm(Form form)
        {
            try
            {
                // The document is cast to IInventoryRegister and then to UIUDOBean. If either cast
                // yields null, the resulting NullReferenceException is handled by the catch below.
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Pf_InventoryRegister) as IInventoryRegister as UIUDOBean).LoadFromForm(form); 
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }



    }
}
