/*
 * Runs validation for one SAP Business One form type when its data is added, updated, deleted or
 * loaded, using a fresh item group group document created by the factory on each event.
 * Before-events read the active form into the document with LoadFromForm, run its check, and
 * report the result through SetBubbleEvent, where false plus a message cancels the action.
 * After-events write document data back onto the form with LoadToForm. Each non-empty handler
 * freezes the form while working and unfreezes it in a finally block, so an exception does not
 * leave it frozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        #region Construction

        public ItemGroupGroupDataEventHandler() : base()
        {
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, passing the document's
        /// ErrorDescription as the message shown with the cancellation.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);

                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from creating, loading or checking the document also cancels the
                // add, with the exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same flow as the add check, but validation goes through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemGroupGroup itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);

                if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form by businessObjectInfo.FormUID rather than the active form.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // No catch here, so an exception from LoadToForm propagates to the caller after
                // the form is unfrozen.
                form.Freeze(true);
                (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "4"; if Item throws because the source does
                // not exist yet, the catch creates it as a short number of size 5 and sets it
                // again.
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
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure in the factory is not turned
            // into a cancelled delete.
            IItemGroupGroup itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;

            try
            {
                form.Freeze(true);
                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                // When CanDelete is true, SetBubbleEvent is not called and the delete proceeds on
                // whatever bubble state the base class holds.
                if (!itemGroupGroup.CanDelete())
                    base.SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
            }
            catch (Exception exp)
            {
                base.SetBubbleEvent(false, exp.Message);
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
                // Reads the loaded record from the form and writes it straight back through
                // LoadToForm.
                IItemGroupGroup itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;

                (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                (itemGroupGroup as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is an ordinal, case-sensitive comparison, so only the exact form type string
            // matches.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }

        #endregion Methods
    }
}
