using System.Collections.Generic;
using System.Linq;
using DalreZa.Contracts.Models;

namespace DalreZa.Core.Models
{
    /// <summary>
    /// The checklist picker: each option is a checklist's id and name.
    /// </summary>
    public class CheckListSelection : BaseSelectionQuestion
    {
        public CheckListSelection(IEnumerable<CheckList> checkLists)
        {
            Questions = checkLists.Select(c => new KeyValuePair<string, string>(c.Id.ToString(), c.Name)).ToList();
        }
    }
}
