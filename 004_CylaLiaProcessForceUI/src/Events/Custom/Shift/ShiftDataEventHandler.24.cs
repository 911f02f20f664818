/*
 * Lets a Shift bean vet and refresh the data of a Shift form in SAP Business One. Before an add or
 * update, a new bean is created through the UDO factory and filled from the form. Its matching
 * check then decides whether the event goes on. After a record loads, the bean reads the form,
 * writes back to it, and the form is put in OK mode. HandleEvent limits all of this to forms whose
 * FormTypeEx matches this handler's FormType.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Shift;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [
        EnableEvent("DORBEFEN_Shift"),
    ]
    class ShiftDataEventHandler : ApplicationDataEvent
    {
        public ShiftDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;

                // The factory is called with an empty first argument, and the result must also be
                // a UIUDOBean because every call below goes through that cast.
                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
                (bean as UIUDOBean).LoadFromForm(frm);
                try
                {
                    // A false result from the check cancels the add. If the check throws, the
                    // error is shown in the status bar instead, and the add is cancelled too.
                    this.SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeAdd(frm));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                // Errors from creating or filling the bean are outside the inner try, so they
                // reach the caller with no status-bar message.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like the add handler, but calls the bean's update check and uses the update error
        /// message key.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;

                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
                (bean as UIUDOBean).LoadFromForm(frm);
                try
                {
                    // A false result cancels the update. An exception from the check shows the
                    // translated update error, is not rethrown and cancels the update too.
                    this.SetBubbleEvent((bean as UIUDOBean).LoadToFormBeforeUpdate(frm));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                // A load has no check to pass or fail, so the bean here only carries values from
                // the form back onto it.
                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Shift) as IShift;
                (bean as UIUDOBean).LoadFromForm(frm);
                (bean as UIUDOBean).LoadToForm(frm);
                // Puts the form in OK mode after the write-back, so the loaded record is not left
                // in another form mode.
                frm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns false for data events from any other form type, so the handlers above
                // run only for this handler's form.
                bool res = (businessObjectInfo.FormTypeEx == this.FormType);
                return res;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
