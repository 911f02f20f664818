/*
 * Handles UI data events for item group group forms of type DORBEFEN_ItemGrpGrp. Before an add,
 * update or delete, each handler builds an item group group object through the UDO factory, fills
 * it from the form and lets it check itself. When a check fails, SetBubbleEvent(false, ...)
 * cancels the event and passes on the object's ErrorDescription. After an update or a load, the
 * handlers write object data back onto the form instead. Every handler freezes the form during its
 * work and unfreezes it in a finally block, so the form is not left frozen when a step throws.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        { }

        /// <summary>
        /// Runs before an add. LoadFromForm copies the user's entries into a fresh object, then
        /// LoadToFormBeforeAdd returns false when the add must not go ahead. Any exception also
        /// cancels the add, using the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {


            {Application app = ConnectionHolder.Application;
            Form form = app.Forms.ActiveForm;
            try
            {


                // Freezing stops the form from redrawing while it is read and written; the finally
                // block always releases it.
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)
                        as IItemGroupGroup;


                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);


                // LoadFromForm has to run first, or the check would see an empty object instead of
                // the form's values.
                if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                }

                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception x)
            {
                SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);

            }
            } }

        /// <summary>
        /// Nothing needs to happen after an add.
        /// </summary>
        public override void OnFormDataAddAfter(
            ref PBusinessObjectInfo businessObjectInfo)
        { }

        /// <summary>
        /// Follows the same path as the add handler, but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            {

            Application app = ConnectionHolder.Application;
            Form form = app.Forms.ActiveForm;
            try
            {


                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)
                        as IItemGroupGroup;


                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);


                if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                }

                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception x)
            {
                SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);

            }


            
            } }

        /// <summary>
        /// Finds the form by the event's FormUID rather than taking the active form. This handler
        /// has no catch, so exceptions from the factory or LoadToForm propagate to the caller after
        /// the finally block unfreezes the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            {


            Application app = GetApplication();
            Form form = app.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)
                        as IItemGroupGroup;
                (ItemGroupGroup as UIUDOBean).LoadToForm(form);
                // Sets the user data source "Load" to "4". If Item throws because the source does
                // not exist yet, the catch block adds it as a short number of size 5 and then sets
                // the value, so "Load" ends up as "4" in both cases.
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
            
            } }

        /// <summary>
        /// Runs before a delete. CanDelete is asked on the object loaded from the form, and a false
        /// result cancels the delete with the object's ErrorDescription. When the check passes,
        /// this handler makes no bubble call.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {

                Application app = ConnectionHolder.Application;
                Form form = app.Forms.ActiveForm;
                // The object is created before the try block, so an exception from the factory is
                // not caught here and reaches the caller before the form is frozen.
                IItemGroupGroup ItemGroupGroup =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)
                        as IItemGroupGroup;

                try
                { 
                form.Freeze(true);
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                
                if (!((IUDOBean)ItemGroupGroup).CanDelete())
                {
                    SetBubbleEvent(false,ItemGroupGroup.ErrorDescription);
                }
            }
            catch (System.Exception x)
            {
                SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);

            }
            } }

        /// <summary>
        /// After a load, copies the form into the object and then back to the form through
        /// LoadToForm; an exception reports its message through SetBubbleEvent(false, ...).
        /// </summary>
        public override void OnFormDataLoadAfter(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            
            {

            Application app = ConnectionHolder.Application;
            Form form = app.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                IItemGroupGroup ItemGroupGroup =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup)
                        as IItemGroupGroup;
                (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                (ItemGroupGroup as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception x)
            {
                SetBubbleEvent(false, x.Message);
            }
            finally
            {
                form.Freeze(false);

            }
            } }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        { 
            // Only events from forms of type DORBEFEN_ItemGrpGrp reach the handlers below; all other
            // forms are ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp"); }

    }
}
