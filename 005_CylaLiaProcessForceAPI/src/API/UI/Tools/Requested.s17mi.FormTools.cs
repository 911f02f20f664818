using System.Collections.Generic;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from their callers: the maintainable item screen's tools (assigned objects and meter controls),
    // and the lock of a document whose status ends its editing (orders, meter and inspection readings).
    public static partial class FormTools
    {
        /// <summary>
        /// Disables the form's edit fields, combo boxes and matrices (the items a screen's handlers count as
        /// editable); a document whose status ends its editing is shown so. Extended edits and buttons stay.
        /// </summary>
        public static void DisableEditableItems(Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                Item item = form.Items.Item(i);
                if (item.Type == BoFormItemTypes.it_EDIT || item.Type == BoFormItemTypes.it_MATRIX || item.Type == BoFormItemTypes.it_COMBO_BOX)
                    item.Enabled = false;
            }
        }

        /// <summary>
        /// Makes each of the controls editable in the modes given when it is in the editable list, else
        /// gives it the behaviour given.
        /// </summary>
        public static void SetControlsAutoManagedAttribute(SAPbouiCOM.Items items, List<string> controls, List<string> editableControls, BoAutoFormMode modes, BoModeVisualBehavior value)
        {
            foreach (string uid in controls)
            {
                items.Item(uid).SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)modes,
                    editableControls.Contains(uid) ? BoModeVisualBehavior.mvb_True : value);
            }
        }

        /// <summary>True when the logged-on user has full authorization for the permission (a superuser always).</summary>
        public static bool IsEnabledAccordingPermission(string permissionId)
        {
            return CylaLia.ProcessForce.API.Tools.AuthorizationUtils.GetAuthorizationType(string.Empty, ConnectionHolder.Company.UserName, permissionId)
                == CylaLia.ProcessForce.API.Tools.AuthorizationType.Full;
        }

        /// <summary>When the edit text is among the controls, ties its choose-from-list (and alias) to it again.</summary>
        public static void ActivateCflFix(SAPbouiCOM.Items items, List<string> controls, string itemUid, string cflUid, string alias)
        {
            if (!controls.Contains(itemUid))
                return;
            EditText edit = items.Item(itemUid).Specific;
            edit.ChooseFromListUID = cflUid;
            edit.ChooseFromListAlias = alias;
        }
    }
}
