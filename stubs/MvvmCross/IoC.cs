// Stand-in for MvvmCross: the IoC container (Mvx.IoCProvider).
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static MvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();
    }
}

namespace MvvmCross.IoC
{
    public class MvxIoCProvider
    {
        private readonly Dictionary<Type, Lazy<object>> singletons = new Dictionary<Type, Lazy<object>>();

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            lock (singletons)
            {
                singletons[typeof(TInterface)] = new Lazy<object>(instance);
            }
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            lock (singletons)
            {
                singletons[typeof(TInterface)] = new Lazy<object>(() => constructor());
            }
        }

        public bool CanResolve(Type type)
        {
            lock (singletons)
            {
                return singletons.ContainsKey(type);
            }
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Lazy<object> entry;
            lock (singletons)
            {
                if (!singletons.TryGetValue(type, out entry))
                {
                    // An unregistered type raises InvalidOperationException in this stub, unlike
                    // MvvmCross, which throws its own MvxIoCResolveException.
                    throw new InvalidOperationException($"No registration for {type.FullName}");
                }
            }
            return entry.Value;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Uses the public constructor with the most parameters that can all be resolved.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (constructor == null)
            {
                throw new InvalidOperationException($"No constructor of {type.FullName} can be resolved");
            }
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
