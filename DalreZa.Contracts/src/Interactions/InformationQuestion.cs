/*
 * Extends the base prompt with confirm-button text and a parameterless click callback.
 */
using System;

namespace DalreZa.Contracts.Interactions
{
    public class InformationQuestion : BaseQuestion
    {
        public string ConfirmText { get; set; }

        public Action ClickCallback { get; set; }
    }
}
