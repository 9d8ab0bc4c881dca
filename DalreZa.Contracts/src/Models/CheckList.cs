/*
 * A checklist's id and name, fetched from the API and stored offline.
 */
using System;

namespace DalreZa.Contracts.Models
{
    public class CheckList
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
