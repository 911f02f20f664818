/*
 * Adds a status-dependent entry to a licence plate form's right-click menu. The private
 * initializer looks up the form by UID and records its unique ID in a static field shared by all
 * instances. It then loads a licence plate document from that form and, based on the plate's
 * status, appends either an unregister or a register submenu. Both right-click overrides are empty
 * here.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Lookups;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.WinForm.Events;
using CylaLia.ProcessForce.Base.Helpers;
using CylaLia.ProcessForce.Forms.ResourceCalendars;
using CylaLia.Core.UI.WinForm.Interfaces.Form.Underlying;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal partial class LicensePlateConstontextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        /// <summary>
        /// Holds the UniqueID of the last form the menu initializer ran on; being static, it is
        /// shared across all instances and starts empty.
        /// </summary>
        public static string LicensePlateFormUid = string.Empty;

        /// <summary>The entries' UIDs, as the plate's menu handler reads them.</summary>
        public const string LicensePlateRegisterContextMenu = "lplRegCtm";
        public const string LicensePlateUnregisterContextMenu = "lplUnrCtm";

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        private void InitializeRegistrationMenuItems(string formUid, ref SAPbouiCOM.MenuItem menuItem)
        {
            // Looking the form up by UID gives the live form object whose data the document reads
            // below.
            var UIForm = ConnectionHolder.Application.Forms.Item(formUid);
            LicensePlateFormUid = UIForm.UniqueID;


            // The factory is given an empty string and the licence plate object type, and the
            // result is cast to the interface so its status can be read.
            ILicencePlate licencePlate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLiecencePlate) as ILicencePlate;
            licencePlate.LoadFromForm(UIForm);
            // Only these two statuses add an entry: a registered plate is offered Unregister, an
            // unregistered one Register, and any other status leaves the menu unchanged.
            if (licencePlate.U_Status == API.Documents.LicencePlate.LicencePlateStatusConstants.RegisteredStatus)
            {
                SAPbouiCOM.MenuCreationParams menuCreationParams = ((SAPbouiCOM.MenuCreationParams)(ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams)));
                menuCreationParams.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                menuCreationParams.UniqueID = LicensePlateUnregisterContextMenu;
                menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_LicensePlateUnregister");
                // Count + 1 appends after the existing submenus; with three entries already
                // present, the new one takes position 4.
                menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                menuCreationParams.Enabled = true;
                menuItem.SubMenus.AddEx(menuCreationParams);
            }
            else if (licencePlate.U_Status == API.Documents.LicencePlate.LicencePlateStatusConstants.UnregisteredStatus)
            {
                SAPbouiCOM.MenuCreationParams menuCreationParams = ((SAPbouiCOM.MenuCreationParams)(ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams)));
                menuCreationParams.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                menuCreationParams.UniqueID = LicensePlateRegisterContextMenu;
                menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_LicensePlateRegister");
                menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                menuCreationParams.Enabled = true;
                menuItem.SubMenus.AddEx(menuCreationParams);
            }

        }

        public LicensePlateConstontextMenuInitializer()
        {
        }

        static LicensePlateConstontextMenuInitializer()
        {
            // Resets the shared UID to empty when the type is first used, the same value the field
            // initializer gives.
            LicensePlateConstontextMenuInitializer.LicensePlateFormUid = string.Empty;
        }
    }
}
