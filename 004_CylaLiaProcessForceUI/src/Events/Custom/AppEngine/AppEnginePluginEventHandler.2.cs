/*
 * Handles item events for SAP Business One forms of type CT_AEPlugin, and after a resize restores
 * the form's layout from an XML form description. The constructor prepares the resizer and restore
 * helper, and OnFormResizeAfter runs the base handling before adjusting and resizing the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.AppEngine
{
    [ExtreemeLog]
    [EnableEvent("CT_AEPlugin")]
    public class AppEnginePluginEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Keeps the form from the latest CT_AEPlugin resize; the else branch reuses it.
        /// </summary>
        private Form form;

        public AppEnginePluginEventHandler() : base()
        {
            // Resolved against the process's current directory, giving
            // <cwd>/UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml.
            this.formresizer = new FormResizeInfo(Path.Combine(Environment.CurrentDirectory,
                                                                    "UI", "Forms", "Custom",
                                                                        "AppEngine", "CT_AppEnginePluginForm.xml"));
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper(); 
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);

            try
            {
                if (itemEvent.FormTypeEx == "CT_AEPlugin")//Restore Form Size
                {
                    form = itemEvent.CurrentForm;

                    // While the helper reports DisableEventAfterResize, this event is ignored.
                    if (formRestoreAdjHelper.DisableEventAfterResize == false)
                    {
                        // Re-fetched by UID, replacing CurrentForm before the helper adjusts it.
                        form = application.Forms.Item(itemEvent.FormUID);
                        formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                        formresizer.Resize(ref this.form);
                    }
                }
                else
                    formresizer.Resize(ref this.form);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = false;


            // Only CT_AEPlugin events are claimed; any other form type yields false.
            result = itemEvent.FormTypeEx == "CT_AEPlugin";

            return result;
        }

    }
}
