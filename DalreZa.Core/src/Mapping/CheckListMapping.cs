/*
 * AutoMapper profile that converts between the two status enums and copies checklist items into
 * inspection detail records and back, so stored answers can be shown again as items.
 */
using AutoMapper;
using DalreZa.Contracts.Models;

namespace DalreZa.Core.Mapping
{
    /// <summary>
    /// Checklist items to the details of an inspection and back; an unanswered item is Yellow.
    /// </summary>
    public class CheckListMapping : Profile
    {
        public CheckListMapping()
        {
            // Green and Red carry over, and None and any other value become Yellow.
            CreateMap<CheckItemStatus, Status>().ConvertUsing(s => s == CheckItemStatus.Green ? Status.Green : s == CheckItemStatus.Red ? Status.Red : Status.Yellow);
            // Yellow and any unknown value become None, so an unanswered item mapped to a detail
            // and back is None again.
            CreateMap<Status, CheckItemStatus>().ConvertUsing(s => s == Status.Green ? CheckItemStatus.Green : s == Status.Red ? CheckItemStatus.Red : CheckItemStatus.None);

            CreateMap<CheckListItem, HistoryInspectionDetail>()
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.HistoryInspectionId, o => o.Ignore())
                .ForMember(d => d.HistoryInspection, o => o.Ignore())
                .ForMember(d => d.Created, o => o.MapFrom(s => System.DateTime.Now))
                .ForMember(d => d.CheckListItemId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.CheckListItemName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.Answer, o => o.MapFrom(s => s.Status));

            CreateMap<HistoryInspectionDetail, CheckListItem>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.CheckListItemId))
                .ForMember(d => d.CheckListId, o => o.Ignore())
                .ForMember(d => d.Name, o => o.MapFrom(s => s.CheckListItemName))
                .ForMember(d => d.Status, o => o.MapFrom(s => s.Answer));
        }
    }
}
