/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ItemClass. Before add, update or
 * delete, each handler creates a new item classification object from the factory, fills it from
 * the active form and lets its checks decide through SetBubbleEvent whether the event goes on; a
 * thrown exception also cancels the event with its message. After update and after load, the form
 * is filled again from a fresh object, and after add the GroupName user data source is cleared.
 * Each handler except the after-add one freezes the form while it works and unfreezes it in a
 * finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.DataModel;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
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
        /// The object reads the form's values first, so LoadToFormBeforeAdd can check them before
        /// the record is written.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            IItemClassification itemClass;
            try
            {
                // Freezing stops the form from redrawing while values are moved; the finally block
                // unfreezes it even when loading or checking throws.
                activeForm.Freeze(true);
                itemClass = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemClassObject) as IItemClassification;

                ((UIUDOBean)(itemClass)).LoadFromForm(activeForm);

                // A false result cancels the add and shows the object's ErrorDescription; a true
                // result lets the add go ahead.
                if (!(itemClass as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    SetBubbleEvent(false, itemClass.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // Clears GroupName so that value does not carry over after a successful add.
            activeForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            IItemClassification itemClass;
            try
            {
                activeForm.Freeze(true);
                itemClass = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemClassObject) as IItemClassification;

                ((UIUDOBean)(itemClass)).LoadFromForm(activeForm);

                // Same pattern as the add check, using the update-specific check instead.
                if (!(itemClass as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    SetBubbleEvent(false, itemClass.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks up the form by the event's FormUID rather than taking the active form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemClassObject) as IItemClassification as UIUDOBean).LoadToForm(form);
                // Item throws when no Load user data source exists yet, so the catch creates one
                // as a short number of length 5 and then sets the value.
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            IItemClassification itemClass = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemClassObject) as IItemClassification;

            try
            {
                activeForm.Freeze(true);
                ((UIUDOBean)(itemClass)).LoadFromForm(activeForm);

                // When CanDelete returns true, no bubble call is made here, so the delete is not
                // cancelled by this handler.
                if (!itemClass.CanDelete())
                {
                    // The status bar shows a fixed message key before the event is cancelled with
                    // the object's own ErrorDescription.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemClass.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Reads the loaded record from the form into a new object and writes it back, so
                // the object can fill the form fields.
                activeForm.Freeze(true);
                IItemClassification itemClass = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ItemClassObject) as IItemClassification;

                ((UIUDOBean)(itemClass)).LoadFromForm(activeForm);
                (itemClass as UIUDOBean).LoadToForm(activeForm);
            }
            catch (System.Exception e)
            {
                // A failure here only reports the message through SetBubbleEvent; the record has
                // already been loaded.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemClass are handled; events from all other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
