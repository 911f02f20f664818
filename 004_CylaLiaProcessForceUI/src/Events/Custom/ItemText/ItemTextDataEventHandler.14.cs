/*
 * Validates and refreshes item text forms around their data add, update, delete and load events.
 * Each handler builds a fresh item text document from the factory, copies the form into it with
 * LoadFromForm and then asks it to validate or write back, so no document state carries over
 * between events. Before-events read the active form and report their outcome through
 * SetBubbleEvent, while the after-update handler looks the form up by the event's FormUID. Every
 * form is frozen for the work and unfrozen in a finally block, so it is released even when a step
 * throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a new document and lets LoadToFormBeforeAdd decide. A false result
        /// passes the document's ErrorDescription to SetBubbleEvent(false, ...), and an exception
        /// inside the inner try passes its message the same way instead of escaping.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;

            try
            {
                oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemText oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);

                    if (!(oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        SetBubbleEvent(false, oDocument.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Only failures outside the inner try reach this rethrow, such as reading the
                // active form.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the GroupName user data source on the active form once an add has
                // completed; any exception here, for instance from a form without that source, is
                // rethrown.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same flow as the add check, with LoadToFormBeforeUpdate deciding the
        /// outcome.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            try
            {
                oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemText oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);

                    if (!(oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    {
                        SetBubbleEvent(false, oDocument.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the event's FormUID rather than the active form, so the form that raised
                // the update is the one refreshed.
                Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    oForm.Freeze(true);
                    ((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    // Sets the Load user data source to 4. If Item fails because the source does
                    // not exist yet, the source is added as a short number of size 5 and then set.
                    try
                    {
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // There is no inner catch, so exceptions from LoadToForm or from adding the
                    // Load source reach the caller after the form is unfrozen.
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            try
            {
                oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than turned into a bubble message.
                IItemText oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                try
                {
                    oForm.Freeze(true);
                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);

                    // Only a negative CanDelete sets the bubble event here; when deletion is
                    // allowed, this handler leaves it untouched.
                    if (!(oDocument as IUDOBean).CanDelete())
                    {
                        // This message key goes to the status bar, in addition to the document's
                        // ErrorDescription passed to SetBubbleEvent.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, oDocument.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm;
            try
            {
                // Reads the just-loaded record from the form into a fresh document, then passes
                // the same form to LoadToForm.
                oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemText oDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    (oDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (System.Exception ex)
                {
                    // A failure during the reload is reported through SetBubbleEvent with the
                    // exception message instead of being thrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IText are handled; this matches the EnableEvent attribute
            // on the class.
            bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");

            return result;
        }
    }
}
