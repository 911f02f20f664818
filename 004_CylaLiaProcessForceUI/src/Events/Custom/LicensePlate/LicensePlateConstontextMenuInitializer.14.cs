/*
 * Adds a register or an unregister entry to a license plate context menu, based on the plate's
 * status. Both right-click handlers do nothing. InitializeRegistrationMenuItems looks up the form
 * by UID and loads the plate document from it. It stores the form's UniqueID in the static
 * LicensePlateFormUid, then appends at most one string entry to the end of the given menu's
 * submenus.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    internal partial class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Starts LicensePlateFormUid as an empty string before any instance sets it.
        /// </summary>
        static LicensePlateConstontextMenuInitializer()
        {
            LicensePlateConstontextMenuInitializer.LicensePlateFormUid = string.Empty;
        }

        public override void OnRightClickBefore(
          ref PContextMenuInfo eventInfo,
          bool BubbleEvent,
          string formTypeEx)
        {
        }

        public override void OnRightClickAfter(
          ref PContextMenuInfo eventInfo,
          bool BubbleEvent,
          string formTypeEx)
        {
        }

        private void InitializeRegistrationMenuItems(string formUid, ref MenuItem menuItem)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            // LicensePlateFormUid is static, so each call overwrites it for all instances. It is
            // set before the status check, even when no entry is added.
            LicensePlateConstontextMenuInitializer.LicensePlateFormUid = form.UniqueID;
            ILicencePlate Doc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
            (Doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            // A registered plate gets the unregister entry, whose caption comes from the
            // translation key.
            if (Doc.U_Status == LicencePlateStatusConstants.RegisteredStatus)
            {
                MenuCreationParams menuCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                menuCreationParams.Type = BoMenuType.mt_STRING;
                menuCreationParams.UniqueID = LicensePlateUnregisterContextMenu;
                menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_LicensePlateUnregister");
                // Appends after the existing submenus. With 3 submenus, the new entry gets
                // position 4.
                menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                menuCreationParams.Enabled = true;
                menuItem.SubMenus.AddEx(menuCreationParams);
            }
            else
            {
                // Any status other than registered or unregistered adds no entry.
                if (!(Doc.U_Status == LicencePlateStatusConstants.UnregisteredStatus))
                    return;
                MenuCreationParams menuCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                menuCreationParams.Type = BoMenuType.mt_STRING;
                menuCreationParams.UniqueID = LicensePlateRegisterContextMenu;
                menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_LicensePlateRegister");
                menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                menuCreationParams.Enabled = true;
                menuItem.SubMenus.AddEx(menuCreationParams);
            }
        }
    }
}
