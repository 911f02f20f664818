/*
 * Sets up the orderless production template form while it is frozen. It creates an empty document
 * of that object type, attaches its user fields to the form, binds the document to the "Lines"
 * matrix and loads the document from the form and back. It then shows the branch column when
 * branches are enabled and refreshes the form resizer, after which a background thread grows the
 * form to at least its original XML size. Any failure is shown on the status bar and registered
 * with the exception handler, and the form is shown and unfrozen either way.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.UI.Tools;

using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using System.Threading;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OrderlessProductionTemplate
{
    [LoadForm(@"UI\Forms\Custom\OrderlessProductionTemplate\OrderlessProductionTemplateForm.xml", "DORBEFEN_OlProdTepl", RequiredLicenceType.AdvancedManufacturingScheduler, RequiredLicenceType.ProBasisModule)]
    public class OrderlessProductionTemplateForm : AbstractFormInitializer
    {

        public OrderlessProductionTemplateForm(Application appl)
            : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                {

                    form.Freeze(true);
                    var frmItems = form.Items;
                    {
                        IOrderlessProductionTemplate document = (IOrderlessProductionTemplate)UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate);
                        CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(document, ref form);

                        // The matrix UID is set before LoadFromForm and LoadToForm run against the
                        // form.
                        form.Settings.MatrixUID = "Lines";
                        document.LoadFromForm(form);
                        document.LoadToForm(form);

                        if (ItemUtils.BrancheEnabled())
                            (form.Items.Item("Lines").Specific as Matrix).Columns.Item("branch").Visible = true;

                        (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                        // Runs on its own thread after a 10 ms pause, with its own freeze; any
                        // exception there is swallowed, so a failed resize leaves the form at its
                        // loaded size.
                        Thread t = new Thread(() =>
                        {
                            try
                            {
                                Thread.Sleep(10);
                                form.Freeze(true);
                                // The form never shrinks here: with a height of 300 and
                                // originalXmlHeight of 450 it becomes 450, while a height of 600
                                // stays 600; width works the same way.
                                var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                                var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                                form.Resize(width, height);
                                form.Freeze(false);
                            }
                            catch { }
                        });
                        t.Start();
                    }
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }




}
