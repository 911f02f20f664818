/*
 * Sets up the "DORBEFEN_OlProdTepl" form while it is frozen. It creates a DORBEFEN_OPUSH template
 * document, binds its user fields to the form, and names "Lines" as the form's matrix. It then
 * calls LoadFromForm and LoadToForm on the document, in that order. After that it reveals the
 * branch column when branches are enabled and lets the form resizer run. Any error is shown on the
 * status bar and registered, and the form is always made visible and unfrozen.
 */
using System;
using System.Threading;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.UI.Sorting;
using CylaLia.ProcessForce.API.UI.Tools;
using CSTools = CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Licensing.Helpers.Licence;
using CylaLia.ProcessForce.UI.Events.CommunityItem;
using SAPbouiCOM;
using Enumerators = CylaLia.ProcessForce.API.Enumerators;
using ItemUtils = CylaLia.Core.DI.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OrderlessProductionTemplate
{
    [LoadForm("DORBEFEN_OlProdTepl", @"UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml", new string[] { "DORBEFEN_OlProdTepl" }, RequiredLicenceType.StockMemoryUnit, RequiredLicenceType.Basic)]
    public class OrderlessProductionTemplateForm : AbstractFormInitializer
    {
        public OrderlessProductionTemplateForm(Application appl)
            : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
            {
                try
                {
                    // newForm is passed by ref below and could be reassigned there, so the finally
                    // block works on the untouched parameter form instead.
                    Form newForm = form;
                    newForm.Freeze(true);
                    Items items = newForm.Items;

                    // Both casts below assume the factory returns an object that is an IUDOBean
                    // and a UIUDOBean; if it is not, the cast or null reference throws and control
                    // drops to the catch.
                    IOrderlessProductionTemplate template = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPUSH);

                    UDFInitializator.InitializeUserFields((API.Core.IUDOBean)template, ref newForm);

                    newForm.Settings.MatrixUID = "Lines";

                    (template as API.Core.UIUDOBean).LoadFromForm(newForm);
                    (template as API.Core.UIUDOBean).LoadToForm(newForm);

                    // The branch column is only made visible when BrancheEnabled returns true for
                    // an empty string; otherwise it keeps whatever visibility the XML gave it.
                    if (CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled(String.Empty))
                    {
                        Matrix mtx = newForm.Items.Item("Lines").Specific as Matrix;
                        mtx.Columns.Item("branch").Visible = true;
                    }
                    (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(newForm);

                    // After a 10 ms pause, a background thread grows the form to at least
                    // originalXmlWidth by originalXmlHeight without ever shrinking it. For
                    // example, a height of 300 against 450 becomes 450, and a width of 800 against
                    // 600 stays 800. Any exception is swallowed, leaving the size unchanged.
                    new Thread(() =>
                    {
                        try
                        {
                            Thread.Sleep(10);
                            newForm.Freeze(true);
                            int newHeight = newForm.Height < originalXmlHeight ? originalXmlHeight : newForm.Height;
                            int newWidth = newForm.Width < originalXmlWidth ? originalXmlWidth : newForm.Width;
                            newForm.Resize(newWidth, newHeight);
                            newForm.Freeze(false);
                        }
                        catch
                        { }
                    }).Start();
                }

                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { exc.Message });
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }

                finally
                {
                    // This runs even after a failure, undoing the Freeze(true) above so the form
                    // never stays hidden or frozen.
                    form.Visible = true;
                    form.Freeze(false);
                }
            }
        }
    }
}
