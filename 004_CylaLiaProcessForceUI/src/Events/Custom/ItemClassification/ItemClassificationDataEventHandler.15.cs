/*
 * Hooks the data events of the item classification form so that adds, updates, deletes and loads
 * go through an item classification object built by the UDO factory. The before-add, before-update
 * and before-delete handlers read the active form into that object and ask it to check the change.
 * They report the result through SetBubbleEvent, passing the object's error description or the
 * exception message on failure. The after-update and after-load handlers write the object's data
 * back into the form, and after-add clears the GroupName user data source. Every handler that
 * builds the object freezes the form first and unfreezes it in a finally block, and HandleEvent
 * matches events to this class by form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.Database;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a fresh item classification object, fills it from the active form, and lets
        /// LoadToFormBeforeAdd decide. A false result passes the object's ErrorDescription to
        /// SetBubbleEvent and returns; otherwise SetBubbleEvent(true) is called.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is fetched outside the inner try so the finally block can unfreeze it;
                // a failure here reaches the outer catch and is rethrown before any freeze has
                // happened.
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    IItemClassification itemClass;

                    activeForm.Freeze(true);
                    // The as casts yield null if the factory result is not of the expected type;
                    // the next call would then throw and be reported through the catch below.
                    itemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                         ObjectTypes.UDO_ItemClassification) as IItemClassification;
                    (itemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);

                    if (!(itemClass as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        SetBubbleEvent(false, itemClass.ErrorDescription);
                        // Returning inside the try still runs the finally block, so the form is
                        // unfrozen on this path too.
                        return;
                    }


                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception from the factory or the load calls becomes a refused bubble
                    // carrying the exception message instead of being rethrown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Throws if the active form has no GroupName user data source; the outer catch
                // rethrows it.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the before-add handler, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    IItemClassification itemClass;

                    activeForm.Freeze(true);
                    itemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                         ObjectTypes.UDO_ItemClassification) as IItemClassification;
                    (itemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);

                    if (!(itemClass as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, itemClass.ErrorDescription);
                        return;
                    }


                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {

                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the other handlers, the form is looked up by the FormUID carried in the event
        /// rather than taken as the active form. There is no inner catch, so an exception from
        /// LoadToForm propagates after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    activeForm.Freeze(true);
                    IItemClassification itemClass;
                    itemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                     ObjectTypes.UDO_ItemClassification) as IItemClassification;
                    (itemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(activeForm);
                    // If reading the Load user data source throws, it is treated as absent and
                    // created as a short number of size 5 before the value is set; an exception
                    // from the add itself is not caught here.
                    try
                    {
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }

                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and update checks, nothing calls SetBubbleEvent when CanDelete returns
        /// true.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created before the inner try, so a factory failure goes to the
                // outer catch and is rethrown rather than reported as a refused bubble.
                var itemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                     ObjectTypes.UDO_ItemClassification) as IItemClassification;
                try
                {
                    activeForm.Freeze(true);

                    (itemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);

                    if (!itemClass.CanDelete())
                    {
                        // On a refused delete the status bar message is shown first, then the
                        // event is refused with the object's own error description.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemClass.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the freshly loaded form into the object and then writes it back with LoadToForm,
        /// so whatever LoadToForm sets is applied to each loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    IItemClassification itemClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                         ObjectTypes.UDO_ItemClassification) as IItemClassification;
                    (itemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);
                    (itemClass as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Equals here is an ordinal, case-sensitive comparison, so a form type that differs only
        /// in case returns false; a null FormTypeEx throws and is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_ItemClass" reach the handlers above.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
