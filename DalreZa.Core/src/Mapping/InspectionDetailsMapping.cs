using AutoMapper;
using DalreZa.Contracts.Models;

namespace DalreZa.Core.Mapping
{
    /// <summary>
    /// The answers that an inspection update sends, from checklist items or stored details.
    /// </summary>
    public class InspectionDetailsMapping : Profile
    {
        public InspectionDetailsMapping()
        {
            CreateMap<CheckListItem, InspectionDetail>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.CheckListItemId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Text, o => o.MapFrom(s => s.Name));

            CreateMap<HistoryInspectionDetail, InspectionDetail>()
                .ForMember(d => d.Text, o => o.MapFrom(s => s.CheckListItemName))
                .ForMember(d => d.Status, o => o.MapFrom(s => s.Answer));
        }
    }
}
