using AutoMapper;

namespace DalreZa.Core.Mapping
{
    /// <summary>
    /// The user profile is stored as the API sends it, so it needs no map of its own yet.
    /// </summary>
    public class UserProfileMapping : Profile
    {
    }
}
