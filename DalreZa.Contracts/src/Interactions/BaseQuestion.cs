/*
 * Holds the shared question text, title and attached object for prompts.
 */
namespace DalreZa.Contracts.Interactions
{
    public class BaseQuestion
    {
        public string Question { get; set; }

        public string Title { get; set; }

        public object Object { get; set; }
    }
}
