/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_EvalTemplate" through an
 * ExpiryDateEvalTemplate document made by UdoFactoryClass. Before an add or update, it fills the
 * document from the form and lets the document write back. A failure sets the bubble event false
 * with an error text. The update-before handler stores its document in bomUDO, and the
 * update-after handler reuses it, so they must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    [ExtremeLogging(LoggingLevel.Debug)]
    internal class ExpiryDateEvalTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document is made for each add, so nothing from an earlier event carries
                // over.
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                Form currForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while values move, and the finally block always
                    // unfreezes the form, even when loading throws.
                    currForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(currForm, true);
                    // A false return is reported with the document's ErrorDescription. An
                    // exception in this block is turned into the same bubble-event outcome with
                    // its message instead of being rethrown.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(currForm))
                        SetBubbleEvent(bubbleEvent: false, errorText: bomUDO.ErrorDescription);
                }
                catch (System.Exception e)
                {
                    base.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    currForm.Freeze(false);
                }
            }
            catch
            { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are the same steps as the add handler. The bomUDO set here is the object
                // that OnFormDataUpdateAfter later loads back into the form.
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                Form currForm = businessObjectInfo.CurrentForm;
                try
                {
                    currForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(currForm, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(currForm))
                        SetBubbleEvent(bubbleEvent: false, errorText: bomUDO.ErrorDescription);
                }
                catch (System.Exception e)
                {
                    base.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    currForm.Freeze(false);
                }
            }
            catch
            { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var currForm = businessObjectInfo.CurrentForm;
                currForm.Freeze(true);
                try
                {
                    // Only a successful update writes the document back and sets OK mode. A failed
                    // one leaves the form untouched.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(currForm);
                        currForm.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when no "Load" user data source exists, so the catch
                            // adds one as a short number and then sets the value.
                            currForm.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            currForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            currForm.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                    }
                }
                catch { throw; }
                finally
                {
                    currForm.Freeze(false);
                }
            }
            catch { throw; }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // oForm holds a document, not a form, and it is local here, so loading never
                // changes bomUDO.
                var oForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                var curForm = businessObjectInfo.CurrentForm;
                try
                {
                    curForm.Freeze(true);
                    (oForm as UIUDOBean).LoadFromForm(curForm);
                    (oForm as UIUDOBean).LoadToFormAfterLoad(curForm);
                }
                catch
                { throw; }
                finally
                {
                    // This runs in finally, so a form left in update mode after loading returns to
                    // OK mode even if loading threw.
                    if (curForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE) curForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    curForm.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is ordinal and case-sensitive, so only an exact match of the form type
            // returns true.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }
}
