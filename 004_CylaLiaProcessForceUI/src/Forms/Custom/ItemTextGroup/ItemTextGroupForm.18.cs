/*
 * Sets up the item text group screen, which the attribute ties to its XML layout, form type and
 * Processes licence level. Construction only forwards the UI application to the base class.
 * Initialization wraps a freeze in try, catch and finally: any exception becomes a status bar
 * error, and the form is unfrozen on both the success and the failure path.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.ServiceLocation;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Repository;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UDT;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Loads DORBEFEN_ItemTextGroupForm.xml as form type DORBEFEN_40, requiring the Processes licence
    /// level.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.Processes)]
    class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application)
        {
        }
        // The catch reports exceptions only from form.Freeze(true), because nothing else runs
        // inside the try block.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Unfreezing in finally means a form frozen by Freeze(true) is released even if
                // later code is added to the try block and throws.
                form.Freeze(false);
            }
        }

        // These nested classes are empty, so they expose no control, data source or
        // choose-from-list identifiers.
        internal class Controls
        {
        }
        internal class DataSources
        {
            internal class DataTables
            {
            }
            internal class DbDataSources
            {
            }
            internal class UserDataSources
            {
            }
        }
        internal class ChooseFromLists
        {
        }
    }
}
