namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>
        /// Disables the items unless the logged-on user has full authorization for the user
        /// permission (a superuser has it always).
        /// </summary>
        public static void DisableControlsIfHaventPermission(SAPbouiCOM.Form form, string[] itemUids, string permissionId)
        {
            if (IsEnabledAccordingPermission(permissionId))
            {
                return;
            }
            foreach (string itemUid in itemUids)
            {
                form.Items.Item(itemUid).Enabled = false;
            }
        }

        /// <summary>
        /// Turns the form-managed attribute off for the items in every form mode unless the logged-on
        /// user has full authorization for the user permission.
        /// </summary>
        public static void DisableControlsIfHaventPermission(SAPbouiCOM.Form form, string[] itemUids, string permissionId, SAPbouiCOM.BoAutoManagedAttr attribute)
        {
            if (IsEnabledAccordingPermission(permissionId))
            {
                return;
            }
            foreach (string itemUid in itemUids)
            {
                form.Items.Item(itemUid).SetAutoManagedAttribute(attribute, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
            }
        }
    }
}
