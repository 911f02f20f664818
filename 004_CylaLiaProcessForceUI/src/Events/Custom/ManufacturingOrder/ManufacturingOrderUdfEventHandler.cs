/*
 * Keeps a manufacturing order's formulas in step with edits made in its user-defined-fields side
 * form. At form load, the UID of the side form is mapped to the UID of the main form through
 * FormDataHolder. After a changed text field in the side form validates, that mapping finds the
 * main form. The order is rebuilt from the main form, recalculated if needed, and written back.
 * The validate step therefore depends on the load step having stored the "parentForm" entry first.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The leading "-" marks the side form type that carries the user-defined fields of the
    /// manufacturing order form.
    /// </summary>
    [EnableEvent("-DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderUdfEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public ManufacturingOrderUdfEventHandler()
        {

        }

        [Log]
        public override void OnFormLoadBefore(string formUid, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.TypeEx == "DORBEFEN_ManufacOrd")
            {
                // Keyed by the side form's UID, so later events raised on the side form can find
                // their main form.
                FormDataHolder.SetResource(form.UDFFormUID, "parentForm", formUid);
            }

            base.OnFormLoadBefore(formUid, ref itemEvent);
        }

        [Log]
        public override void OnValidateAfter(string formUid, ref PItemEvent itemEvent)
        {
            // Unchanged items are skipped, so plain focus changes cause no reload or
            // recalculation.
            if (!itemEvent.ItemChanged)
            {
                return;
            }

            var items = itemEvent.CurrentForm.Items;
            var item = items.Item(itemEvent.ItemUID);
            var specific = item.Specific as SAPbouiCOM.EditText;
            try
            {
                // Only edit-text items trigger recalculation; other item types return here, while
                // the outer finally still releases the COM objects.
                if (specific == null)
                {
                    return;
                }

                var parentForm =
                    ConnectionHolder
                        .Application
                        .Forms.Item((string)FormDataHolder.GetResource(formUid, "parentForm"));

                try
                {
                    // An empty key gives a blank document object, which is then filled from the
                    // main form's current values.
                    IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrders) as IManufacturingOrder;
                    ((manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(parentForm);

                    // The form is written back only when a recalculation actually ran.
                    if (manufacturingOrder.RecalcRequired())
                    {
                        manufacturingOrder.RecalcFormulasNew();
                        (manufacturingOrder as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(parentForm);
                    }
                }
                finally
                {
                    // The main form is released even if loading or recalculating throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(specific,item,items);
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to side-form events.
            return itemEvent.FormTypeEx.Equals("-DORBEFEN_ManufacOrd");
        }
    }
}
