/*
 * Registers the MOR split form for loading and, on initialization, starts a background thread that
 * waits briefly, freezes the form, nudges its height by one pixel and back, hands it to the
 * resizer registered for this form, then unfreezes it. Public static fields hold settings shared
 * by every instance.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSplit
{
    [LoadForm("DORBEFEN_MORSPLIT", "UI/Forms/Custom/MORSPlit/DORBEFEN_MORSplitForm.xml", "DORBEFEN_DORBEFEN_MORSPLIT", RequiredLicenceType.EnterpriseOnly)]
    public class MORSplitForm : AbstractFormInitializer
    {
        public MORSplitForm(Application app) : base(app) { }

        public override void InitializeForm(Form form)
        {
           
            Form localForm = form; // Capture the form for use in the thread

            // The work runs on a new thread, so InitializeForm returns at once and the resize
            // happens afterwards.
            new Thread(() =>
            {
                // Set only after Freeze(true) succeeds, so the finally block unfreezes only a form
                // this thread actually froze.
                bool frozen = false;
                try
                {
                    Thread.Sleep(10);
                    localForm.Freeze(true);
                    frozen = true;
                    // Force a tiny redraw
                    int h = (localForm.Height < originalXmlHeight) ? originalXmlHeight : localForm.Height;
                    // Neither size drops below the stored XML size: with a current height of 300
                    // and originalXmlHeight of 400, h is 400, and the form goes to 401, then back
                    // to 400.
                    int w = (localForm.Width < originalXmlWidth) ? originalXmlWidth : localForm.Width;
                    localForm.Resize(w, h + 1);       
                    localForm.Resize(w, h);

                    (Core.UI.UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_MORSPLIT") as Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(localForm);
                    localForm.Freeze(false);
                    frozen = false;
                }
                catch (System.Exception ex)
                {
                    // Exceptions are traced rather than rethrown, because an unhandled exception
                    // on this thread would end the process.
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
                finally
                {
                    if (frozen)
                    {
                        try { localForm.Freeze(false); }
                        catch (System.Exception ex) { System.Diagnostics.Trace.TraceError(ex.ToString()); }
                    }
                }
            }).Start();
                
        }

        public static string Title = string.Empty;
        public static bool FromMRP = false;
        public static bool FromSalesOrder = false;
        public static string ScheduleMode = "F";
        public static bool isAddRowsButtonVisible = true;
    }
}
