using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.HelpConfig
{
    /// <summary>Help configuration (UDO and table DORBEFEN_OHCF): the help file of an item of a form type.</summary>
    public interface IHelpConfig : IUDOBean
    {
        string Code { get; set; }
        string U_FormType { get; set; }
        string U_ItemUniqueId { get; set; }
        string U_HelpFilePath { get; set; }

        /// <summary>Loads the record of the form type and item id; false when there is none.</summary>
        bool GetByFormTypeItemUid(string formType, string itemUniqueId);
    }
}
