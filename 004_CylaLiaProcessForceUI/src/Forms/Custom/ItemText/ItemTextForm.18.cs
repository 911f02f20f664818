/*
 * Initializes the item text screen that the LoadForm attribute binds to its layout file and form
 * type. The constructor passes the SAP Business One application object to the base initializer.
 * InitializeForm freezes the form, then unfreezes it in a finally block, so the form is not left
 * frozen. An exception from that step goes to the status bar instead of reaching the caller.
 */
using CylaLia.Core.ServiceLocation;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Forms;
using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.UI.Forms.UDOForm;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Repository;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Messaging;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// Loads DORBEFEN_ItemTextForm.xml as form type DORBEFEN_39; this screen needs the Processes licence
    /// level, not BasicProduction.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.Processes)]
    class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
        {
        }
        // The try body holds only the freeze call, so the catch can only report a failure of
        // Freeze(true), shown as the message key plus the exception's own text.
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
                // A finally block runs whether or not the freeze threw, so Freeze(false) follows
                // on both paths.
                form.Freeze(false);
            }
        }
        // Controls, DataSources and ChooseFromLists declare no members and only nest empty
        // classes.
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
