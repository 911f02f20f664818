/*
 * Limits the CustCbx, SuppCbx and IntCbx checkboxes on a complaint reason form to a single choice
 * by leaving only the box with a "Y" flag enabled. The overload that takes a record sets enabled
 * states from U_Customer, U_Supplier and U_Internal. The overload that takes an item event reads
 * the form into a new document object, forces the other two flags to "N", writes the object back
 * and then locks or unlocks the other boxes. Each overload freezes the form for its changes and
 * unfreezes it in a finally block, so the form is released even when an item call throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ReceiveFromProduction;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.Forms.PPR;
using CylaLia.ProcessForce.API.DocumentParameters.ClosingDocuments;
using CylaLia.ProcessForce.UI.Base;
using System.ComponentModel.Design;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    /// <summary>
    /// The PostSharp Log aspect wraps this class's methods with diagnostic logging.
    /// </summary>
    [Log]
    class ComplaintReasonTools
    {
        /// <summary>
        /// Used after a record loads. If more than one flag is "Y", Customer wins over Supplier and
        /// Supplier over Internal. If none is "Y", every box is enabled.
        /// </summary>
        internal static void SetCheckBoxes(string FormUID, IComplaintReason udo)
        {
            // The lookup sits outside the try, so the finally block only runs against a form that
            // was actually retrieved.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            try
            {
                // The freeze lets all three Enabled changes show as one repaint.
                form.Freeze(true);
                // Example: with Customer "Y" and Supplier "Y", Customer wins, so only CustCbx
                // stays enabled and SuppCbx is disabled despite its flag.
                if (udo.U_Customer == "Y")
                {
                    form.Items.Item("CustCbx").Enabled = true;
                    form.Items.Item("SuppCbx").Enabled = false;
                    form.Items.Item("IntCbx").Enabled = false;
                }
                else if (udo.U_Supplier == "Y")
                {
                    form.Items.Item("CustCbx").Enabled = false;
                    form.Items.Item("SuppCbx").Enabled = true;
                    form.Items.Item("IntCbx").Enabled = false;
                }
                else if (udo.U_Internal == "Y")
                {
                    form.Items.Item("CustCbx").Enabled = false;
                    form.Items.Item("SuppCbx").Enabled = false;
                    form.Items.Item("IntCbx").Enabled = true;
                }
                else
                {
                    // No flag equals "Y" (for example all "N", or null), so the user may pick any
                    // box.
                    form.Items.Item("CustCbx").Enabled = true;
                    form.Items.Item("SuppCbx").Enabled = true;
                    form.Items.Item("IntCbx").Enabled = true;
                }
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Only the three checkboxes are handled, and any other ItemUID leaves the form untouched;
        /// the form comes from the event.
        /// </summary>
        internal static void SetCheckBoxes(string FormUID, PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "CustCbx" || itemEvent.ItemUID == "SuppCbx" || itemEvent.ItemUID == "IntCbx")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IComplaintReason udo;
                // The blank document acts as a buffer: LoadFromForm fills it with the form's
                // current values, which are then changed and written back with LoadToForm.
                udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ComplaintReason);
                udo.LoadFromForm(form);
                try
                {
                    form.Freeze(true);
                    switch (itemEvent.ItemUID)
                    {
                        case "CustCbx":
                            // Example: with Internal "Y", ticking CustCbx sets Supplier and
                            // Internal to "N", and LoadToForm unticks IntCbx. SuppCbx and IntCbx
                            // are then disabled if the form's Customer value was "Y", or
                            // re-enabled if it was not.
                            udo.U_Supplier = "N";
                            udo.U_Internal = "N";
                            udo.LoadToForm(form);
                            if (udo.U_Customer == "Y")
                            {
                                form.Items.Item("SuppCbx").Enabled = false;
                                form.Items.Item("IntCbx").Enabled = false;
                            }
                            else
                            {
                                form.Items.Item("SuppCbx").Enabled = true;
                                form.Items.Item("IntCbx").Enabled = true;
                            }
                            break;
                        case "SuppCbx":
                            // The Supplier case mirrors the Customer case, using U_Supplier to
                            // decide whether CustCbx and IntCbx are locked.
                            udo.U_Customer = "N";
                            udo.U_Internal = "N";
                            udo.LoadToForm(form);
                            if (udo.U_Supplier == "Y")
                            {
                                form.Items.Item("CustCbx").Enabled = false;
                                form.Items.Item("IntCbx").Enabled = false;
                            }
                            else
                            {
                                form.Items.Item("CustCbx").Enabled = true;
                                form.Items.Item("IntCbx").Enabled = true;
                            }
                            break;
                        case "IntCbx":
                            // For Internal, Customer and Supplier are cleared first, and their
                            // boxes stay enabled unless U_Internal reads "Y".
                            udo.U_Customer = "N";
                            udo.U_Supplier = "N";
                            udo.LoadToForm(form);
                            if (udo.U_Internal == "Y")
                            {
                                form.Items.Item("CustCbx").Enabled = false;
                                form.Items.Item("SuppCbx").Enabled = false;
                            }
                            else
                            {
                                form.Items.Item("CustCbx").Enabled = true;
                                form.Items.Item("SuppCbx").Enabled = true;
                            }
                            break;
                    }
                }
                finally { form.Freeze(false); }
            }
        }
    }
}
