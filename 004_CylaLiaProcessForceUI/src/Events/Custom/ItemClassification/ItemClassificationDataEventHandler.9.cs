/*
 * Validates and fills item classification forms on data events: before add, update and delete,
 * each handler reads the active form into a new item classification document from the factory and
 * reports the document's verdict through SetBubbleEvent. After update and load, document data is
 * written back to the form. Each event builds its own document, so no state is kept between
 * events. Most handlers freeze the form while working and unfreeze it in finally, even when an
 * exception is raised.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemClassification;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// The form type here matches the string tested in HandleEvent, so changing one requires
    /// changing the other.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    [Log]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            IItemClassification itemClass;
            try
            {
                form.Freeze(true);

                // The cast uses as, so a result that is not an IItemClassification leaves
                // itemClass null; the next line then throws a NullReferenceException, which the
                // catch turns into SetBubbleEvent(false, message).
                itemClass = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;

                (itemClass as UIUDOBean).LoadFromForm(form);
                // The document is filled from the form before this check, and a false result sends
                // the document's ErrorDescription to SetBubbleEvent.
                if (!(itemClass as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemClass.ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // There is no try here, so if the active form has no GroupName user data source, the
            // lookup's exception leaves this handler.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IItemClassification itemClass;
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                itemClass = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClass as UIUDOBean).LoadFromForm(form);

                // Same sequence as the add handler, but with the update check.
                if (!(itemClass as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemClass.ErrorDescription);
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
            SAPbouiCOM.Form form;

            // Unlike the other handlers, this one finds the form by the event's FormUID rather
            // than taking the active form.
            form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            // There is no catch at this level, so an exception from LoadToForm propagates after
            // the form is unfrozen.
            try
            {
                form.Freeze(true);
                ((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification) as UIUDOBean)
                    .LoadToForm(form);
                // Item throws when Load does not exist yet; the catch adds it as a short number of
                // length 5 and sets the same value, so later calls take the first path.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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
            IItemClassification itemClass;
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure in CreateDocument is not caught
            // and Freeze is never reached.
            itemClass = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;

            try
            {
                form.Freeze(true);
                (itemClass as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called at all, unlike the add
                // and update handlers.
                if (!itemClass.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemClass.ErrorDescription);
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
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // The form's values are read into a new document, which then writes back to the
                // same form.
                IItemClassification itemClass = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;

                (itemClass as UIUDOBean).LoadFromForm(form);
                (itemClass as UIUDOBean).LoadToForm(form);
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
        /// Equals is ordinal and case-sensitive, so a type differing only in case is not handled; a
        /// null FormTypeEx would throw.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemClass are routed to this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
