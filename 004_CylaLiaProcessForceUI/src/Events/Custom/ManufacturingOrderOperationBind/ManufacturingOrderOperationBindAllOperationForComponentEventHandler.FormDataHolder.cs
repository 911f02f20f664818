/*
 * Keeps one object per form in FormDataHolder, keyed by the form's unique ID plus "MO" or "BOM" as
 * chosen by the form's "MOorBOM" user data source. Both methods read that flag on every call, so a
 * stored object is found again only while the flag still selects the same slot.
 */
using CylaLia.Core.ComponentModel;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Common.Helpers;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_MOOBREP.
    /// </summary>
    internal partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        private void SetUdoToFormDataHolder(Form currentForm, dynamic udo)
        {
            // Trimmed "MO" selects the MO slot; any other value, including empty or " BOM ",
            // stores under "BOM".
            if (currentForm.DataSources.UserDataSources.Item("MOorBOM").Value.Trim() == "MO")
            {
                FormDataHolder.SetResource(currentForm.UniqueID, "MO", udo);
            }
            else
            {
                FormDataHolder.SetResource(currentForm.UniqueID, "BOM", udo);
            }
        }
        private dynamic GetUDOFromFormDataHolder(Form currentForm)
        {
            // Uses the same flag test as the setter, so the setter and getter pick matching slots.
            if (currentForm.DataSources.UserDataSources.Item("MOorBOM").Value.Trim() == "MO")
            {
                return FormDataHolder.GetResource(currentForm.UniqueID, "MO");
            }
            else
            {
                return FormDataHolder.GetResource(currentForm.UniqueID, "BOM");
            }
        }
    }
}
