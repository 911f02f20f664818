/*
 * Shows a remarks form whose parent form UID and opening and closing texts come from static fields
 * that a caller sets before the form loads. InitializeForm copies them into user data sources,
 * shows the form, and then, on a background thread, enlarges it to at least its original XML size.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using SAPbouiCOM;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks
{
    [LoadForm("DORBEFEN_OpClRemarks",
        @"UI\Forms\Custom\OpeningAndClosingRemarks\DORBEFEN_OpeningAndClosingRemarks.xml",
        new string[] { "DORBEFEN_OpnAndClsRemarks", "3" },
        PartnerType.NotSet,
        LicenceType.Full)]
    class OpeningAndClosingRemarksForm : AbstractFormInitializer
    {
        // These are shared by every instance and are read only in InitializeForm, so they must be
        // set before the form opens; later changes do not reach an open form.
        public static string ParentFormUID = "";
        public static string Header = "";
        public static string Footer = "";

        /// <summary>
        /// Initializes form
        /// </summary>
        /// <param name="application">SBO application</param>
        public OpeningAndClosingRemarksForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze form
                form.Freeze(true);

                // Get references to user data sources
                UserDataSources userDataSources = form.DataSources.UserDataSources;

                userDataSources.Item("ParentUID").Value = ParentFormUID;

                userDataSources.Item("OpnRemDs").Value = Header;
                userDataSources.Item("ClsRemDs").Value = Footer;

                (UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                // The resize runs on a separate thread after a short delay, so this method can
                // unfreeze and show the form first; any exception there is swallowed.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(100);
                        form.Freeze(true);
                        try
                        {

                        // Each side is only raised, never shrunk: a height of 300 against an
                        // original 400 becomes 400, while 500 stays 500.
                        int h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                        form.Resize(w, h);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                });

                // The thread is not joined, so the form can become visible before the resize
                // happens.
                thread.Start();
            }
            finally
            {
                // Unfreeze form
                form.Freeze(false);

                // Make form visible
                form.Visible = true;
            }

        }

        internal class Controls
        {
        }

        internal class DataSources
        {
        }
    }
}
