using MvvmCross.Plugin.Messenger;

namespace DalreZa.Core.Events
{
    /// <summary>
    /// Published when a stop-work screen closes.
    /// </summary>
    public class SWAShownEvent : MvxMessage
    {
        public SWAShownEvent(object sender) : base(sender)
        {
        }
    }
}
