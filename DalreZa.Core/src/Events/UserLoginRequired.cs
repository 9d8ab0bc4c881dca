using MvvmCross.Plugin.Messenger;

namespace DalreZa.Core.Events
{
    /// <summary>
    /// Published when the API refuses the user's token.
    /// </summary>
    public class UserLoginRequired : MvxMessage
    {
        public UserLoginRequired(object sender) : base(sender)
        {
        }
    }
}
