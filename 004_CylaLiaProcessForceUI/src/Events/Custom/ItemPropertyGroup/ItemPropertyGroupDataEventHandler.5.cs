/*
 * Runs validation and write-back for the item property group form around SAP Business One data
 * events. Before add, update and delete, each handler creates a fresh item property group
 * document, fills it from the form, and then lets the document approve or refuse the action. A
 * false result or an exception cancels the event through SetBubbleEvent. The update path keeps its
 * form and document in the shared tempForm and tempUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter. HandleEvent limits handling to the form type named in EnableEvent.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;

using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        #region Public Methods

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Local Variables

            Form currentForm;
            IItemPropertyGroup currentUdo;

            #endregion Local Variables

            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                // The document is created with an empty key and filled from the form's current
                // data rather than loaded by key.
                currentUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPropertyGroup) as IItemPropertyGroup;
                (currentUdo as UIUDOBean).LoadFromForm(currentForm);

                try
                {
                    // The bool from LoadToFormBeforeAdd becomes the bubble flag, so false cancels
                    // the add.
                    SetBubbleEvent((currentUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm));
                }
                catch (Exception exception)
                {
                    // A failure inside the check is reported by message key on the status bar and
                    // cancels the add, so it never reaches the outer catch.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", exception.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are shared fields rather than locals because OnFormDataUpdateAfter reuses
                // them. If that method runs without this one first, they are unset or hold an
                // earlier update's form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                try
                {
                    SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", exception.Message);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch swallows any failure from Add, such as the source already
                    // existing from a previous update. The value is then still set below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception exception)
                {
                }

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This is reached only after LoadToForm succeeds; if LoadToForm throws, the
                // exception is rethrown and Load is left unchanged.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Local Variables

            Form currentForm;
            IItemPropertyGroup currentUdo;

            #endregion Local Variables

            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                currentUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // Freezing holds redraws while the document reads the form. The finally
                    // unfreezes even when loading or CanDelete throws.
                    currentForm.Freeze(true);
                    (currentUdo as UIUDOBean).LoadFromForm(currentForm);

                    if (!currentUdo.CanDelete())
                    {
                        // A refused delete is cancelled with the document's ErrorDescription as
                        // the message.
                        SetBubbleEvent(false, currentUdo.ErrorDescription);
                    }
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", exception.Message);
                    SetBubbleEvent(false);
                }
                finally { currentForm.Freeze(false); }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Local Variables

            Form currentForm;

            #endregion Local Variables

            try
            {
                currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);

                    // The loaded record is read into a document and written straight back, so the
                    // document's form-side logic runs on every load.
                    IItemPropertyGroup currentUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPropertyGroup) as IItemPropertyGroup;
                    (currentUdo as UIUDOBean).LoadFromForm(currentForm);
                    (currentUdo as UIUDOBean).LoadToForm(currentForm);

                    // OK mode marks the freshly loaded record as unchanged after the write-back. A
                    // form in view mode is left in view mode.
                    if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", exception.Message);
                    SetBubbleEvent(false);
                }
                finally { currentForm.Freeze(false); }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly equals this string, compared case-sensitively,
            // are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }

        #endregion Public Methods
    }
}
