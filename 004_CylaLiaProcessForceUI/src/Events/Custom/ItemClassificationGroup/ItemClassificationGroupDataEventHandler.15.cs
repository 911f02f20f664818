/*
 * Validates and synchronizes item classification group documents behind a single form type in an
 * SAP Business One add-in. Before add, update and delete, each handler builds a fresh document
 * from the active form and checks it. When a check fails, it vetoes the action through
 * SetBubbleEvent with the document's error text. After load, it reads the document from the form
 * and writes it back. Every handler freezes the form while working, and the add-after and
 * update-after handlers have empty bodies.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Properties;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Events are enabled only for forms of type DORBEFEN_ItemClasGrp, and HandleEvent filters on the
    /// same type.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClasGrp")]
    [Log(AttributePriority = 1)]
    internal class ItemClassificationGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemClassificationGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form, not from businessObjectInfo,
                // so the handler works on whichever form is active when the event fires.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Freezing suspends redrawing while the document reads and writes form fields;
                    // the finally block unfreezes the form even when loading or validation throws.
                    form.Freeze(true);


                    // LoadFromForm fills the new document first, then LoadToFormBeforeAdd checks
                    // it; a false result reports ErrorDescription with bubble false.
                    var iItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                    if (!(iItemClassificationGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, iItemClassificationGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);




                }
                catch (System.Exception ex)
                {

                    // Any exception from creating, loading or validating sets bubble false with
                    // the exception message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }


                finally
                {
                    form.Freeze(false);

                }


            }
            catch (System.Exception ex)
            {


                // The rethrow only catches failures outside the inner try, such as reading the
                // active form or unfreezing it.
                throw;
            }


        }

        /// <summary>
        /// Nothing runs after an add; the try/catch wraps an empty body.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {



            }
            catch (System.Exception ex)
            {

                throw;
            }


        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);


                    var iItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                    // Same sequence as the add handler, with LoadToFormBeforeUpdate deciding
                    // whether the update may bubble.
                    if (!(iItemClassificationGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, iItemClassificationGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);




                }
                catch (System.Exception ex)
                {

                    SetBubbleEvent(false, ex.Message);
                }


                finally
                {
                    form.Freeze(false);

                }


            }
            catch (System.Exception ex)
            {

                throw;
            }

        }

        /// <summary>
        /// Nothing runs after an update; the body is empty.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {




            }
            catch (System.Exception ex)
            {

                throw;
            }


        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try here, so a failure creating it is
                // rethrown by the outer catch rather than reported through SetBubbleEvent.
                var itemClassGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;

                try
                {
                    form.Freeze(true);

                    (itemClassGroup as UIUDOBean).LoadFromForm(form);

                    // Bubble is set only when CanDelete returns false; on success it is left as it
                    // was, not explicitly set to true.
                    if (!(itemClassGroup as IItemClassificationGroup).CanDelete())
                        SetBubbleEvent(false, itemClassGroup.ErrorDescription);



                }
                catch (System.Exception ex)
                {

                    SetBubbleEvent(false, ex.Message);
                }


                finally
                {
                    form.Freeze(false);

                }


            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);

                    // After a load, the document is read from the form and written back with
                    // LoadToForm, with no validation step.
                    var iItemClassificationGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    (iItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                    (iItemClassificationGroup as UIUDOBean).LoadToForm(form);

                }
                catch (System.Exception ex)
                {

                    SetBubbleEvent(false, ex.Message);
                }


                finally
                {
                    form.Freeze(false);

                }


            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is an exact, case-sensitive match, the same type named in the
            // EnableEvent attribute; every other form type is skipped.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClasGrp");

        }
    }
}
