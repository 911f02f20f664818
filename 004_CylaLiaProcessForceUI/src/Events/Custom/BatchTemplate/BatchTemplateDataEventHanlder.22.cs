/*
 * Checks add, update and delete actions on forms of type DORBEFEN_BatchTemplate by copying the
 * form into a batch template object made by the factory, and cancels the action with that object's
 * error text when a check fails. HandleEvent limits the handler to that form type. Each handler
 * freezes the form while it works and unfreezes it in finally. OnFormDataUpdateBefore stores its
 * object in the class member udo, and OnFormDataUpdateAfter writes that same object back to the
 * form, so the after step depends on the before step having run.
 */
#pragma warning disable CS1591
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Builds an empty template and copies the form's values into it.
                // LoadToFormBeforeAdd then validates the object and writes prepared values back to
                // the form. A false result blocks the add with the object's ErrorDescription.
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add and passes its message as the reason.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {

                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Unlike the add path, this assigns the shared udo member rather than a local, so
                // OnFormDataUpdateAfter can reuse the same object.
                udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Resets the form's Load user data source to 0. The Item lookup throws when
                    // that source does not exist yet, which sends control to the catch.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch (System.Exception)
                {
                    // On a form without the source, this creates Load as a short number of length
                    // 5 and then sets it to 0.
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";

                }

            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IBatchTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;

            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete cancels the delete. When it passes, the bubble flag is
                // left as it was.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Reads the freshly loaded record from the form into a new object, then lets that
                // object write its values back to the form.
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals here is a case-sensitive string comparison, so other form types are ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}
