// Replacement of the maker's framework (CylaLia.Core), written from its callers: the register of the
// item events keeps the UID of the add-on form shown modally (and of a second one opened from it);
// a modal screen's handler clears it, or moves the second one up, when its form closes.
namespace CylaLia.Core.UI.Events.Registers
{
    public static class ApplicationItemEventRegister
    {
        /// <summary>The UID of the form shown modally; empty when none is.</summary>
        public static string ModalFORMUID { get; set; } = string.Empty;

        /// <summary>The UID of a modal form opened from the modal form; empty when none is.</summary>
        public static string SecoudModalFormUID { get; set; } = string.Empty;
    }
}
