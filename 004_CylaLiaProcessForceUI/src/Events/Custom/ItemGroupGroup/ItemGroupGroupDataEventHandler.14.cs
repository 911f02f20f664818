/*
 * Handles the data events of one form type by passing each add, update, delete and load through a
 * fresh item group group document. Before an add or update, the document reads the active form,
 * checks it and writes it back, and that result decides whether the event bubbles on. After an
 * update or a load, the document writes its values back into the form, and after an update a
 * "Load" user data source is set. Each handler that touches the form freezes it while it works and
 * unfreezes it in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The same form type string is tested in HandleEvent, so the two should change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        public ItemGroupGroupDataEventHandler() : base() { }


        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formMaster = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formMaster.Freeze(true);

                // A new document with an empty key is built for each event, so no document state
                // carries over between events.
                IItemGroupGroup finalDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.IGG) as IItemGroupGroup;
                (finalDocument as UIUDOBean).LoadFromForm(formMaster);

                // A false return stops the add and shows the document's ErrorDescription, and any
                // exception also stops it, with the exception's message.
                if (!(finalDocument as UIUDOBean).LoadToFormBeforeAdd(formMaster))
                    SetBubbleEvent(false, finalDocument.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally means the form is unfrozen even when loading or checking
                // throws.
                formMaster.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formMaster = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formMaster.Freeze(true);

                IItemGroupGroup finalDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.IGG) as IItemGroupGroup;
                (finalDocument as UIUDOBean).LoadFromForm(formMaster);

                if (!(finalDocument as UIUDOBean).LoadToFormBeforeUpdate(formMaster))
                    SetBubbleEvent(false, finalDocument.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formMaster.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID rather
            // than taking the active form.
            var formMaster = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                formMaster.Freeze(true);
                // There is no catch here, so an exception from LoadToForm escapes once the form is
                // unfrozen, and no bubble result is set.
                IItemGroupGroup finalDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.IGG) as IItemGroupGroup;
                (finalDocument as UIUDOBean).LoadToForm(formMaster);
                try
                {
                    // If "Load" is not defined on the form yet, Item throws, and the catch adds it
                    // as a short number of size 5 and then sets it. Later calls on the same form
                    // succeed on the first try.
                    formMaster.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    formMaster.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    formMaster.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                formMaster.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form formMaster = null;
            IItemGroupGroup finalDocument = null;
            formMaster = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception here escapes instead of
            // becoming a bubble result.
            finalDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.IGG) as IItemGroupGroup;
            try
            {
                formMaster.Freeze(true);

                (finalDocument as UIUDOBean).LoadFromForm(formMaster);
                // SetBubbleEvent is only called when CanDelete returns false; when deletion is
                // allowed, nothing is set here.
                if (!finalDocument.CanDelete())
                    SetBubbleEvent(false, finalDocument.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formMaster.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formMaster = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                formMaster.Freeze(true);

                // The loaded record goes through the document and back: form values are read into
                // it and then written back to the form.
                IItemGroupGroup finalDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.IGG) as IItemGroupGroup;
                (finalDocument as UIUDOBean).LoadFromForm(formMaster);
                (finalDocument as UIUDOBean).LoadToForm(formMaster);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formMaster.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals compares ordinally and is case-sensitive, so only this exact form type
            // returns true.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
