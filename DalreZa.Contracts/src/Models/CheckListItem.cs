/*
 * One entry of a checklist, tied to it by CheckListId, whose answer Status starts as None.
 */
using System;

namespace DalreZa.Contracts.Models
{
    public class CheckListItem
    {
        public Guid Id { get; set; }

        public Guid CheckListId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public int SortOrder { get; set; }

        public CheckItemStatus Status { get; set; } = CheckItemStatus.None;
    }
}
