/*
 * Extends the base prompt with a callback that receives the yes-or-no answer as a bool.
 */
using System;

namespace DalreZa.Contracts.Interactions
{
    public class YesNoQuestion : BaseQuestion
    {
        public Action<bool> YesNoCallback { get; set; }
    }
}
