/*
 * Answer colour, where Red is zero, so default(Status) is Red.
 */
namespace DalreZa.Contracts.Models
{
    public enum Status
    {
        Red = 0,

        Yellow = 1,

        Green = 2
    }
}
