/*
 * Handles data events for the item classification group form, checking data before it is saved or
 * deleted and refreshing the form after a load. Each handler takes the active form, builds a fresh
 * document from the factory, copies the form's values into it with LoadFromForm, and then runs a
 * check or writes data back to the form. No state is kept between calls, because every event
 * creates its own document. HandleEvent limits all of this to forms whose FormTypeEx matches
 * exactly.
 */
using System;
using SAPbouiCOM;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler()
        {
        }



        /// <summary>
        /// The form is frozen only while the document is built and checked. The finally block
        /// unfreezes it even after the early return or an exception, so the form never stays
        /// frozen.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The document must be filled from the form before LoadToFormBeforeAdd runs,
                    // because that check works on the values copied in the line below.
                    IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IClasGrp) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        // A failed check passes false with the document's own error text, so the
                        // message comes from the document rather than from an exception.
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    // Any exception during creation, loading or checking is turned into a false
                    // result carrying the exception message, instead of being thrown to the
                    // caller.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the add handler, but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IClasGrp) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The result is set only when CanDelete returns false, so a delete that passes the check
        /// sets no result here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;


                // The document is created before the inner try. An exception from the factory is
                // therefore not caught by the inner catch and is not turned into a false result.
                // It reaches the outer catch and is rethrown.
                IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IClasGrp) as IItemClassificationGroup;
                try
                {
                    form.Freeze(true);

                    (document as UIUDOBean).LoadFromForm(form);
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form's values are read into a new document and written back
        /// with LoadToForm. This lets the document fill or adjust fields on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassificationGroup document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IClasGrp) as IItemClassificationGroup;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The string comparison is exact and case-sensitive, so a form type that differs
                // only in case is not handled. If FormTypeEx is null, the call throws, and the
                // outer catch rethrows the exception.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
