/*
 * Handles data events for "DORBEFEN_SCReasonCodes" forms. After a successful add it blanks every
 * user data source. After a load it freezes the form, fills a scrap reason document object from it
 * and hands the form to that object's after-load step. Any exception in that step becomes a false
 * bubble event carrying its message.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from other form types are filtered out here, so the overrides below only see
            // this form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A failed add leaves the entered values in place.
            if (businessObjectInfo.ActionSuccess)
                for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;

            try
            {
                Form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.IScrapReasons ScrapReason;

                // The object first reads the form, and only then runs its after-load step on the
                // same form.
                ScrapReason = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ScrapReason) as CylaLia.ProcessForce.API.Documents.IScrapReasons);
                (ScrapReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                (ScrapReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(Form);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                // Placed in finally so the form is unfrozen even when loading throws.
                Form.Freeze(false);
            }
        }
    }
}
