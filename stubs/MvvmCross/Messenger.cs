// Stand-in for the MvvmCross Messenger plugin.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action unsubscribe;

        public MvxSubscriptionToken(Action unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            unsubscribe?.Invoke();
            unsubscribe = null;
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<(Type Type, Action<MvxMessage> Action)> subscriptions = new List<(Type, Action<MvxMessage>)>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            // The action is held strongly and stays subscribed until the token is disposed, unlike
            // MvvmCross, whose messenger by default holds it weakly and drops it once the token is
            // collected.
            var subscription = (typeof(TMessage), new Action<MvxMessage>(m => deliveryAction((TMessage)m)));
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return new MvxSubscriptionToken(() =>
            {
                lock (subscriptions)
                {
                    subscriptions.Remove(subscription);
                }
            });
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> actions;
            lock (subscriptions)
            {
                actions = subscriptions.Where(s => s.Type.IsInstanceOfType(message)).Select(s => s.Action).ToList();
            }
            actions.ForEach(a => a(message));
        }
    }

    public class Plugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
        }
    }
}
