/*
 * Handles data events of the item classification form. Before add and update, it builds an item
 * classification object from the form, has it write back to the form and check the data, and
 * cancels the action with the object's error text when the check fails. Before delete, it asks the
 * object whether the record can be removed. After load and update, it refills the form from the
 * object, and after add it clears the "GroupName" user data source. Each handler that works on the
 * form freezes it and unfreezes it in a finally block, so the form is not left frozen.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Settings;
using CylaLia.ProcessForce.UI.Library.Utils;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
            : base()
        {
        }

    /// <summary>
    /// Reads the form into a fresh object through LoadFromForm, then LoadToFormBeforeAdd decides
    /// whether the add goes ahead; a false result or any exception cancels it with a message.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfItemClassification) as IItemClassification;
                (udo as UIUDOBean).LoadFromForm(form);
                
            if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than the form named in businessObjectInfo.
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfItemClassification) as IItemClassification;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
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
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by the event's FormUID instead of taking the active form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfItemClassification) as IItemClassification;
                (udo as UIUDOBean).LoadToForm(form);

                // Item throws when "Load" does not exist yet, so the catch adds it as a short
                // number field of size 5 and then sets the same value.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }                
            }
            finally
            {
                // There is no catch here, so an exception still leaves the handler, but the form
                // is unfrozen first.
                form.Freeze(false);
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfItemClassification) as IItemClassification;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // When CanDelete is false, the status bar shows a fixed message key and the delete
                // is cancelled with the object's error text; otherwise the bubble event is not
                // touched.
                if (!(udo as IUDOBean).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded record into the object and writes it straight back to the form;
                // an exception cancels the bubble event with its message.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfItemClassification) as IItemClassification;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }


        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx, the same form type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemClass" reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");

        }
    }
}
