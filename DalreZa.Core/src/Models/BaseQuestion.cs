/*
 * Plain data holder for a question's text and its title.
 */
namespace DalreZa.Core.Models
{
	public class BaseQuestion
	{
		public string Question { get; set; }
		public string Title { get; set; }
	}
}
