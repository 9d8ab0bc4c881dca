/*
 * Adds selectable key/value options to a question, with a callback that receives the chosen pair.
 */
using System;
using System.Collections.Generic;

namespace DalreZa.Core.Models
{
	public class BaseSelectionQuestion : BaseQuestion
	{
		public Action<KeyValuePair<string, string>> SelectionCallback { get; set; }
		public IList<KeyValuePair<string, string>> Questions { get; protected set; } = new List<KeyValuePair<string, string>>();
	}
}
