/*
 * Handles data events for the "DORBEFEN_EvalTemplate" form. Before an add or update, it builds a
 * fresh template document, fills it from the form and runs the document's pre-save step,
 * cancelling the save with the document's error text if that step fails. After a successful
 * update, it writes the document back to the form, returns the form to OK mode and sets a "Load"
 * user data source to 5. The after-update handler reuses the document stored in bomUDO, so it
 * depends on a preceding before-add or before-update call. After a load, a separate local document
 * refreshes the form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core.UDODocument;
    using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
    using CylaLia.ProcessForce.Server;
    using SAPbouiCOM;
    using System;
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document is created on every save attempt, replacing the previous one, and
                // the field keeps it for the after-update handler.
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEVT) as IExpiryDateEvalTemplate;
                Form oform = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its fields, and the finally block unfreezes it even when an exception
                    // occurs.
                    oform.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(oform, true);
                    // A false result cancels the add through SetBubbleEvent, with the document's
                    // ErrorDescription as the message.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(oform))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    // An exception while loading becomes a cancelled add with the exception's
                    // message instead of propagating further.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEVT) as IExpiryDateEvalTemplate;
                Form oform = businessObjectInfo.CurrentForm;
                try
                {
                    oform.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(oform, true);
                    // A false result cancels the update, reporting the document's
                    // ErrorDescription.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(oform))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oform = businessObjectInfo.CurrentForm;
                oform.Freeze(true);
                try
                {
                    // Only a successful update is written back; when the action fails, the form
                    // keeps what the user entered.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(oform);

                        // Setting OK mode after writing back keeps the refreshed values from
                        // counting as unsaved edits.
                        oform.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // If the "Load" user data source does not exist yet, Item throws, and
                            // the catch creates it as a short number before setting it to 5.
                            oform.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            oform.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            oform.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                    }
                }
                finally
                {
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A local document is used here, so a load does not replace the one kept in bomUDO
                // for after-update.
                IExpiryDateEvalTemplate oSampleDocument = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OEVT) as IExpiryDateEvalTemplate;
                var oform = businessObjectInfo.CurrentForm;
                oform.Freeze(true);
                try
                {
                    (oSampleDocument as UIUDOBean).LoadFromForm(oform);
                    (oSampleDocument as UIUDOBean).LoadToFormAfterLoad(oform);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // If loading left the form in update mode, it is set back to OK mode, so the
                    // freshly loaded record does not show as edited.
                    if (oform.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        oform.Mode = BoFormMode.fm_OK_MODE;
                    }
                    oform.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches "DORBEFEN_EvalTemplate" are handled, and
            // the comparison is case sensitive.
            var retVal = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            return retVal;
        }
    }
}
