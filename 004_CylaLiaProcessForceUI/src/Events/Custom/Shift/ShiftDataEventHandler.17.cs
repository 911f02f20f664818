/*
 * Handles data events of the Shift form in the SAP Business One UI. Before an add or update, it
 * builds a new Shift document from the factory, fills it from the form, and runs the document's
 * pre-add or pre-update step. The bool that step returns becomes the bubble flag, which decides
 * whether the add or update goes on. If that step throws, the error is shown in the status bar and
 * the operation is cancelled. After a record loads, the data goes from the form into a document
 * and back to the form, and the form is set to OK mode.
 */
using CylaLia.Core.PostSharpAspects.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;


namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    internal class ShiftDataEventHandler:ApplicationDataEvent{

        public ShiftDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A fresh document with an empty key is created for each event, so no state carries
            // over between events.
            var composition = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift) as API.Core.UIUDOBean;


            
            // Form values are read outside the try block, so an exception here is not caught by
            // the handler below.
            composition.LoadFromForm(form);

            try
            {
                // A false result from the pre-add step stops the add.
                this.SetBubbleEvent(composition.LoadToFormBeforeAdd(form));
            }
            catch (System.Exception ex)
            {
                // An exception is shown in the status bar and the bubble flag is set to false, so
                // the add does not go through.
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short,
                                                                 SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }




        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var composition = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift) as API.Core.UIUDOBean;



            composition.LoadFromForm(form);

            try
            {
                // The pre-update step decides whether the update goes on, in the same way as the
                // add.
                this.SetBubbleEvent(composition.LoadToFormBeforeUpdate(form));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                                                                 SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }



        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // This handler has no try block, so exceptions from either load reach the caller.
            var composition = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Shift) as IShift;


            (composition as API.Core.UIUDOBean).LoadFromForm(form);
            (composition as API.Core.UIUDOBean).LoadToForm(form);

            // Resetting to OK mode after LoadToForm shows the freshly loaded record as unchanged.
            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }




        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Shift" reach the handlers below,
            // matching the type named in EnableEvent above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
        }


    }
}
