/*
 * Hooks the license plate group form into the SAP Business One UI data events so that each add or
 * update is checked before it is saved, and a loaded record is written back into the form. Each
 * active handler builds a fresh business object from the factory and fills it from the current
 * form. For add and update, the object's before-add check decides whether the event is allowed to
 * continue. After a load, the object writes its values back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// Registers this handler for data events of the "DORBEFEN_LicPlateGroup" object type; HandleEvent
    /// narrows it further by form type.
    /// </summary>
    [EnableEvent(ObjectType)]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        private const string ObjectType = "DORBEFEN_LicPlateGroup";

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created with an empty key and filled only from what the form
                // holds at this moment, so the check sees the unsaved user input rather than
                // stored data.
                var object2Manage = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.V_LicencePlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup;
                (object2Manage as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean returned by the check becomes the bubble flag: true lets the add
                    // reach the database, false cancels it.
                    SetBubbleEvent((object2Manage as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // If the check throws, the error goes to the status bar and the bubble flag is
                    // cleared, so the add is stopped by this handler.
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                // Exceptions from creating or filling the object are not caught by the inner block
                // and reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                var object2Manage = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.V_LicencePlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup;
                (object2Manage as API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    // Updates run the same before-add check as adds; only the status bar message
                    // key differs.
                    SetBubbleEvent((object2Manage as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var object2Manage = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.V_LicencePlateGroup) as API.Documents.LicencePlateGroup.ILicencePlateGroup;
                (object2Manage as API.Core.UIUDOBean).LoadFromForm(form);
                (object2Manage as API.Core.UIUDOBean).LoadToForm(form);
                // Writing values into the form marks it as modified, so it is reset to OK mode and
                // a freshly loaded record does not appear to have pending changes.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose type string equals the object type are handled, for example
                // "DORBEFEN_LicPlateGroup"; every other form type yields false and is ignored.
                var returnValue = businessObjectInfo.FormTypeEx == ObjectType;
                return returnValue;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
