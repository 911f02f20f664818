/*
 * Runs validation and form refresh for item group group documents on forms of type
 * "DORBEFEN_ItemGrpGrp" around the add, update, delete and load data events. Each handler freezes
 * the form, creates an empty document through UdoFactoryClass, fills it from the form with
 * LoadFromForm, then either checks it or writes it back to the form, and unfreezes the form in
 * finally. Check results go to SetBubbleEvent: false with a message rejects the operation, and
 * true lets it go on. HandleEvent accepts only events whose FormTypeEx equals that same form type.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The form type string here matches the one compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used here, while OnFormDataUpdateAfter looks its form up by
            // businessObjectInfo.FormUID.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while the document reads and writes fields; the finally
                // block unfreezes the form even when an exception is thrown.
                form.Freeze(true);

                IItemGroupGroup sObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (sObj as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription becomes the message.
                if (!(sObj as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, sObj.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception thrown while loading or checking also cancels the add, with the
                // exception's message.
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                IItemGroupGroup sObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (sObj as UIUDOBean).LoadFromForm(form);

                // Same pattern as the add check, using LoadToFormBeforeUpdate instead.
                if (!(sObj as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, sObj.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // The saved data is read from the form and written straight back to it, so the
                // form shows the document's state after the update.
                var sObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (sObj as UIUDOBean).LoadFromForm(form);
                (sObj as UIUDOBean).LoadToForm(form);
                // UserDataSources.Item throws when no source named "Load" exists yet, so the catch
                // creates it as a short number of length 5 and then sets the same value.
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
                // There is no catch here, so an exception still propagates after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            IItemGroupGroup sObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
            try
            {
                form.Freeze(true);
                (sObj as UIUDOBean).LoadFromForm(form);

                // Only a failed CanDelete calls SetBubbleEvent here; unlike add and update, a
                // passing check makes no SetBubbleEvent(true) call.
                if (!sObj.CanDelete())
                {
                    this.SetBubbleEvent(false, sObj.ErrorDescription);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                // After a record loads, the document is rebuilt from the form and written back,
                // refreshing what the form shows.
                IItemGroupGroup sObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                (sObj as UIUDOBean).LoadFromForm(form);

                (sObj as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemGrpGrp" are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
