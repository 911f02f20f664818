/*
 * Part of MORSplitForm. It holds static settings for the split form, shared by every instance: a
 * title, FromMRP and FromSalesOrder flags, a schedule mode that starts as "F", and a flag for the
 * add-rows button that starts true. On initialization it starts a thread that waits briefly,
 * resizes the form to at least its XML dimensions, and has the form-type's resizer update from the
 * load.
 */
using System;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools.Items;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSplit
{
    [LoadForm(XmlPath: @"UI/Forms/Custom/MORSPlit/DORBEFEN_MORSplitForm.xml", FormTypes: new[] {"DORBEFEN_DORBEFEN_MORSPLIT"},RequiredLicensePlatform: RequiredLicenceType.SAPB1, RequiredLicensePackage: RequiredLicenceType.StandardPlus)]

    public partial class MORSplitForm : AbstractFormInitializer
    {
        public static string Title = string.Empty;
      
        public static bool FromMRP = false;
        public static bool FromSalesOrder = false;

        public static string ScheduleMode = "F";

        public static bool isAddRowsButtonVisible = true;

        public MORSplitForm(Application app) : base(app)
        {

        }

        public override void InitializeForm(Form form)
        {
            // Runs on a background thread so the resize happens after the form finishes opening;
            // any exception is swallowed and the form is unfrozen.
            new Thread(() =>
                {
                    try
                    {
                        // A 10 ms pause before freezing and resizing the form.
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Despite the names, origwidth holds the height and origheight the width.
                        // Each is raised to at least the XML size; for example, a height of 300
                        // with an XML height of 400 gives 400.
                        int origwidth = form.Height < this.originalXmlHeight ? this.originalXmlHeight : form.Height;
                        int origheight = form.Width < this.originalXmlWidth ? this.originalXmlWidth : form.Width;
                        // Growing the height by one and then restoring it means two real size
                        // changes happen even when the target equals the current size. The form
                        // ends at the clamped size.
                        form.Resize(origheight, origwidth + 1);
                        form.Resize(origheight, origwidth);
                        (global::CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FORM_TYPE) as global::CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                        form.Freeze(false);
                    }
                    catch (Exception e)
                    {
                        // A failing Freeze(false) is caught here too, so the thread ends without
                        // throwing.
                        try
                        {
                            form.Freeze(false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                })
                .Start();
        }
    }
}
