/*
 * Validates and reloads license plate group data on the matching form type. Before an add or an
 * update, each handler builds a new license plate group document from the factory, fills it from
 * the form, and passes the result of LoadToFormBeforeAdd to SetBubbleEvent. A thrown check is
 * shown in the status bar and the bubble flag is set to false. After a record loads, the document
 * copies the form's data in and writes it back, and the form is set to OK mode. Each call creates
 * its own document, so no state is kept between events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlateGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so a change to one must be made
    /// in the other too.
    /// </summary>
    [EnableEvent("DORBEFEN_LicPlateGroup")]
    internal class LicensePlateGroupEventHandler : ApplicationDataEvent
    {
        public LicensePlateGroupEventHandler()
        {
        }
     
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // The first argument is an empty string. The cast to UIUDOBean on the next line
                // assumes the factory returns that type.
                ILicencePlateGroup licencePlateGroupDocument = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlateGroup) as ILicencePlateGroup);

                (licencePlateGroupDocument as UIUDOBean).LoadFromForm(form);


                try
                {
                    SetBubbleEvent((licencePlateGroupDocument as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // A thrown check clears the bubble flag; the error reaches the user through
                    // the status bar, not as an exception.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                // Failures from the factory or LoadFromForm skip the status bar and are rethrown
                // unchanged.
                throw;
            }

        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               
            }
            catch
            {
                throw;
            }

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                ILicencePlateGroup licencePlateGroupDocument = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlateGroup) as ILicencePlateGroup);

                (licencePlateGroupDocument as UIUDOBean).LoadFromForm(form);

                try
                {
                    // Update uses the same LoadToFormBeforeAdd check as add. Only the message key
                    // differs.
                    SetBubbleEvent((licencePlateGroupDocument as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // Reading the form and then writing the same data back with LoadToForm runs the
                // document's own form setup after each load.
                ILicencePlateGroup licencePlateGropDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLicencePlateGroup) as ILicencePlateGroup;
                (licencePlateGropDocument as UIUDOBean).LoadFromForm(form);
                (licencePlateGropDocument as UIUDOBean).LoadToForm(form);

                // Set after LoadToForm, so the form ends in OK mode whatever mode writing the
                // values left it in.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch
            {
                throw;
            }

        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The comparison is exact and case-sensitive. Every other form type is ignored.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_LicPlateGroup");
        }

    }
}
