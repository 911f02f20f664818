/*
 * Sets up the item phrase group screen, form type DORBEFEN_36. The form is first registered with
 * the undo/redo manager, and then a single base form bound to the item phrase group table is
 * added.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Data.Tables;
using CylaLia.ProcessForce.Api.API.CRUD;
using CylaLia.ProcessForce.UI.ChooseFromLists;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.MatrixManager;
using CylaLia.ProcessForce.Data.Constants.Tables;
using CylaLia.ProcessForce.Data.Constants;
using CylaLia.Core.Support;
using CylaLia.ProcessForce.Api.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    [LoadForm(@"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.UDO_LICENCE, RequiredLicenceType.REGULAR)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Both the manager lookup and the registration are keyed on the form's UniqueID, which
            // SAP Business One assigns to each open form.
            UI.Forms.Manager.UndoRedoManager.instance().GetUndoRedoManager(form.UniqueID).AddForm(form.UniqueID, false);
            AddForm(new ItemPhrasesGroupBaseForm(form, templateFormUDT1: ItemPhraseGroup.TableName));

        }
    }
}
