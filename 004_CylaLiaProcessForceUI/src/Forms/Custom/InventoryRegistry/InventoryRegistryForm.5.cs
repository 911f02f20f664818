/*
 * Loads the inventory register form by creating an empty document of that object type and letting
 * it load itself from the form. Work runs under a frozen form. Any error is shown in the status
 * bar and registered with the exception handler instead of being thrown. The finally block always
 * makes the form visible and unfreezes it, whether loading succeeded or not.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InventoryRegistry
{
    [LoadForm(@"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml",
                          new string[] { "DORBEFEN_OIRG" }, RequiredLicenceType.Standard, RequiredLicenceType.Any)]
    internal class InventoryRegistryForm : AbstractFormInitializer
    {
        // Only forwards the application to the base initializer.
        public InventoryRegistryForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing first keeps the screen still while the document loads its data into the
                // form.
                form.Freeze(true);
                // The cast uses "as", so a result that is not a UIUDOBean gives null. The
                // LoadFromForm call then throws, and the catch below reports that error.
                var document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.InventoryRegister) as IInventoryRegister;
                (document as UIUDOBean).LoadFromForm(form);
            }
            catch (Exception ex)
            {
                // Shows the error to the user, with the exception message filled into the message
                // identified by the key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Also logs the error, so the failure is recorded as well as displayed; the method
                // then returns normally.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { 
                // Runs on success and on failure, so the form never stays hidden or frozen after
                // initialization.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class Controls
        {
            public Controls()
            {
            }
        }
        
        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }

    }
}
