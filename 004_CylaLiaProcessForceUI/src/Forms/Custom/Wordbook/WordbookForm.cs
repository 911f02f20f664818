/*
 * Registers the wordbook form so the framework loads it from its XML definition under the
 * Operations licence. InitializeForm is empty, so the form appears exactly as the XML describes
 * it.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Field;
using CylaLia.ProcessForce.API.BaseObjects.Wordbook;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;

using CylaLia.Core.UI.Toolbars;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Menu;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UDF;


namespace CylaLia.ProcessForce.UI.Forms.Custom.Wordbook
{
    [LoadForm("DORBEFEN_Wordbook", "UI/Forms/Custom/Wordbook/DORBEFEN_WordbookForm.xml", new string[] { "DORBEFEN_34" }, RequiredLicenceType.Operations)]
    class WordbookForm : AbstractFormInitializer
    {
        public WordbookForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        #region struct Controls

        internal class Controls
        {
        }

        #endregion

        // Nothing runs here, so no fields, bindings or resizing are added after the XML layout is
        // loaded.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
        }
    }
}
