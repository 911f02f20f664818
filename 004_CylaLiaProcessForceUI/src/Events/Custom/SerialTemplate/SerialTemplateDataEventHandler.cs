/*
 * Validates serial template documents in the form's data events before they are added, updated or
 * deleted, and refreshes the form after a load or an update. Each handler freezes the form, builds
 * an ISerialTemplate from the factory, reads the form into it, then either writes values back or
 * checks a rule. A failed check or a caught exception cancels the event with a message. The two
 * update handlers share the class-level udo: OnFormDataUpdateBefore assigns it and
 * OnFormDataUpdateAfter reuses it, so the after step depends on the before step having run.
 */
#region Usings

using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent(FormId: "DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributePriority = 1)]
        public SerialTemplateDataEventHandler()
        {
        }

        [Log(AttributeExclude = true, AttributePriority = 2)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler works on the application's active form, not on
            // businessObjectInfo.CurrentForm as the update handlers do.
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                
                // If the factory returns an object that is not an ISerialTemplate, udo is null and
                // the next call throws; the catch below then cancels the add with that exception's
                // message.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST_PFST_Header) as ISerialTemplate;
                udo.LoadFromForm(activeForm);

                // LoadToFormBeforeAdd returning false cancels the add and shows the document's
                // ErrorDescription.
                if (!udo.LoadToFormBeforeAdd(activeForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(enabled: true);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when validation throws.
                activeForm.Freeze(false);
            }
        }

        [Log(AttributeExclude = true, AttributePriority = 2)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log(AttributeExclude = true, AttributePriority = 2)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the shared field rather than a local, so the document survives for
                // OnFormDataUpdateAfter.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST_PFST_Header) as ISerialTemplate;
                udo.LoadFromForm(form);

                if (!udo.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(enabled: true);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = true, AttributePriority = 2)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This reuses the document built during OnFormDataUpdateBefore. It has no catch,
                // so an exception here reaches the caller after the form is unfrozen.
                udo.LoadToForm(form);
                
                try
                {
                    // If the "Load" user data source does not exist, Item throws. The catch then
                    // creates it as a short number of size 5 and sets it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }

            finally
            {
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = true, AttributePriority = 2)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so a factory exception here is not
            // caught and occurs before the form is frozen.
            var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST_PFST_Header) as ISerialTemplate;
            try
            {
                activeForm.Freeze(true);

                udo.LoadFromForm(activeForm);
                // The handler only cancels the delete when CanDelete fails. Otherwise it leaves
                // the bubble state unchanged.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        [Log(AttributeExclude = true, AttributePriority = 2)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST_PFST_Header) as ISerialTemplate;
                // The document reads the freshly loaded form and writes its values back into the
                // same form.
                udo.LoadFromForm(activeForm);

                udo.LoadToForm(activeForm);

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

        [Log(AttributePriority = 2)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches this handler's FormTypeEx are
            // handled.
            return businessObjectInfo.FormTypeEx.Equals(FormTypeEx);
        }
    }
}
