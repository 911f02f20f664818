/*
 * Initializes the inventory registry form by creating an inventory register document through the
 * UDO factory and letting it load its state from the form. The form is frozen while this runs. An
 * exception is caught and not rethrown: it is shown on the status bar and passed to the exception
 * handler. The finally block then shows and unfreezes the form either way. The nested classes hold
 * nothing but constructors.
 */
using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Common;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InventoryRegistry
{
    /// <summary>
    /// Loaded with the given form XML and bound to the DORBEFEN_OIRG document type; the uid must stay
    /// in step with that XML.
    /// </summary>
    [LoadForm(uid: "DORBEFEN_InvReg", xmlFileName: @"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml", documentType: "DORBEFEN_OIRG")]
    internal class InventoryRegistryForm: AbstractFormInitializer
    {
        public InventoryRegistryForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while the document reads the form. Freeze(false) in the
                // finally block always undoes it.
                form.Freeze(true);
                // Both casts use as. If the created object is not an IInventoryRegister or a
                // UIUDOBean, the next line throws NullReferenceException, which the catch below
                // reports.
                var iReg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptInventoryRegistry) as IInventoryRegister;

                (iReg as UIUDOBean).LoadFromForm(form);
            }
            catch (Exception ex)
            {
                // The first argument is a message id and the exception text is passed alongside
                // it. The error is then also registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true,ex);
            }
            finally
            {
                form.Visible = true;
                // Unfreezing comes after Visible, so the shown form redraws once with its loaded
                // state.
                form.Freeze(false);
            }
        }
       
        /// <summary>
        /// These nested classes and the DataSources group below have no uids yet, only public
        /// constructors.
        /// </summary>
        public class Controls
        {
            public Controls() { }
        }
        public class DataSources
        {
            public DataSources() { }
            public class DataTables
            {
                public DataTables() { }
            }
            public class DbDataSources
            {
                public DbDataSources() { }
            }
            public class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        public class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        public class ContextMenuItems
        {
            public ContextMenuItems() { }
        }

    }
}
