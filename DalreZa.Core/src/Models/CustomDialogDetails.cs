/*
 * Texts that fill the custom dialog's title, body and two buttons.
 */
namespace DalreZa.Core.Models
{
    public class CustomDialogDetails
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }
    }
}
