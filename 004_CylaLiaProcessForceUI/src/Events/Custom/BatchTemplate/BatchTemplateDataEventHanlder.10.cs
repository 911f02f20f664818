/*
 * Validates and refreshes batch template forms around the add, update, delete and load data events
 * of forms that HandleEvent accepts. Each handler freezes the form, gets a batch template document
 * from the factory and copies the form's values into it. It then either asks the document to
 * validate or writes its values back, and unfreezes the form in a finally block. A refusal or a
 * caught exception becomes SetBubbleEvent(false, message), carrying the document's error
 * description or the exception text. The update pair shares the udo field: OnFormDataUpdateBefore
 * stores the document and OnFormDataUpdateAfter reuses it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using System;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        {
        }

        /// <summary>
        /// Lets the add go ahead only when LoadToFormBeforeAdd accepts the form values. The
        /// document here is a local that hides the udo field, so nothing is kept for later events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while values are copied. The finally
                    // block undoes it on every path, including after a caught exception.
                    form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;

                    udo.LoadFromForm(form);
                    if (!udo.LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // Unlike the add handler, this assigns the udo field, so the document that
                    // checked the form is still there for OnFormDataUpdateAfter.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;

                    udo.LoadFromForm(form);
                    if (!udo.LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Depends on the udo field set by OnFormDataUpdateBefore and writes that document back to
        /// the form instead of building a new one. This method has no inner catch, so its
        /// exceptions are not turned into a bubble result and reach the caller.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    udo.LoadToForm(form);
                    // Resets the form's "Load" user data source to 0. Item throws when the source
                    // does not exist yet, so the catch adds it as a short number of size 5 and
                    // then sets it.
                    try
                    {
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                    catch
                    {
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Blocks deletion with the document's error when CanDelete refuses. When it agrees, this
        /// method sets no bubble result.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;

                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        // The return still runs the finally block, so the form is unfrozen.
                        return;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Reads the loaded form into a fresh document and writes it back through LoadToForm. An
        /// exception cancels the event with its message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;

                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handler only acts on forms whose type is exactly "DORBEFEN_BatchTemplate". The
                // comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private CylaLia.ProcessForce.API.Documents.BatchTemplate.IBatchTemplate udo;
    }
}
