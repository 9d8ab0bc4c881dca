/*
 * A three-state check result whose zero value, None, is what an unset field holds.
 */
namespace DalreZa.Contracts.Models
{
    public enum CheckItemStatus
    {
        None = 0,
        Green = 1,
        Red = 2
    }
}
