/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_ItemTxtGrp" by passing each
 * add, update, delete and load through an item text group document made by the UDO factory. Before
 * add and update, the document is filled from the form and its own check decides whether the event
 * goes on; if the check fails, its error description is reported. Before delete, CanDelete decides
 * the same way. After update and load, the document writes its state back into the form. Each
 * handler freezes the form while it works and unfreezes it in finally.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Default.Manufacturing;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Works on the currently active form, not the form named in businessObjectInfo.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITG) as IItemTextGroup;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // A false result blocks the add and reports the document's ErrorDescription; a
                // true result lets the add proceed.
                if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        (document as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from the factory, the cast or the loading also blocks the add,
                // with the exception message.
                SetBubbleEvent(false, ex.Message);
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
        /// Follows the same steps as OnFormDataAddBefore, but uses the update check.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITG) as IItemTextGroup;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!(document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false,
                        (document as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, finds the form by businessObjectInfo.FormUID.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);


            // There is no catch here, so an exception still reaches the caller after the finally
            // block unfreezes the form.
            try
            {
                form.Freeze(true);
                var cpasc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITG) as IItemTextGroup;
                (cpasc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet. The catch then
                // adds it as a short number of size 5 and sets the same value, so the source holds
                // "4" either way.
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
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try block, so a failure here skips the catch and the freeze.
            var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITG) as IItemTextGroup;

            try
            {
                form.Freeze(true);

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // Only a failed check sets the bubble flag; on success it is left as it was.
                if (!(document as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                    SetBubbleEvent(false, (document as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Reads the form into the document, then writes the document back into the same
                // form.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITG) as IItemTextGroup;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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

        /// <summary>
        /// Uses a case-sensitive comparison, so only this exact form type is handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
