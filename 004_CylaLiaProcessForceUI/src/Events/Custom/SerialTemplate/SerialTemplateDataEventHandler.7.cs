/*
 * Checks and syncs serial template forms in the SAP Business One UI when records are added,
 * updated, deleted or loaded. Each handler freezes the form, builds a fresh serial template object
 * from its contents, and either writes it back or blocks the action with SetBubbleEvent(false,
 * message), using the object's ErrorDescription or the exception text. The update pair shares the
 * class's udo field: OnFormDataUpdateBefore fills it and OnFormDataUpdateAfter writes it back.
 * That means the after handler relies on the before handler having run first for the same update.
 * HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is committed, so a false bubble here stops the record from being
        /// saved.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the application's active form, whereas the update handlers use
                // businessObjectInfo.CurrentForm.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // A new object is created per call and kept in a local, so nothing from this
                    // add reaches the udo field used by the update handlers.
                    ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)Constants.OT_UDO_SerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returning false vetoes the add with the object's
                    // ErrorDescription; true lets it proceed.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable even when loading or validation
                    // throws.
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form SAPform = businessObjectInfo.CurrentForm;
                try
                {
                    SAPform.Freeze(true);
                    // Assigns the class field rather than a local, so OnFormDataUpdateAfter can
                    // write this same object back to the form.
                    udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)Constants.OT_UDO_SerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(SAPform);

                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(SAPform))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    SAPform.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Reuses the udo built in OnFormDataUpdateBefore; no new object is created here.
                SAPbouiCOM.Form SAPform = businessObjectInfo.CurrentForm;

                try
                {
                    SAPform.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(SAPform);
                    try
                    {
                        // Marks the form with the "Load" user data source set to "1"; if reading
                        // the source throws because it isn't there yet, the catch adds it and then
                        // sets it.
                        SAPform.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // Created as a short number with length 5, which is enough to hold the "1"
                        // written next.
                        SAPform.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        SAPform.DataSources.UserDataSources.Item("Load").Value = "1";
                    }

                }
                finally
                {
                    SAPform.Freeze(false);
                }

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Can only block a delete: when CanDelete passes, SetBubbleEvent is not called and the
        /// bubble state is left as it was.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)Constants.OT_UDO_SerialTemplate) as ISerialTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides from the values just read off the form, and its
                    // ErrorDescription becomes the message shown when it refuses.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);

                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.SerialTemplate.ISerialTemplate udo;
                    // The loaded record is read from the form into a new object and written
                    // straight back through LoadToForm, all while the form is frozen.
                    udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)Constants.OT_UDO_SerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only events whose form type is exactly "DORBEFEN_SerialTemplate"; the match is
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
