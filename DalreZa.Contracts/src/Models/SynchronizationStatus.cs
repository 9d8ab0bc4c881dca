/*
 * Synchronization state of a stored inspection, where zero, New, is the default.
 */
namespace DalreZa.Contracts.Models
{
    public enum SynchronizationStatus
    {
        New = 0,

        Updated = 1,

        Failed = 9,

        Synchronized = 10
    }
}
