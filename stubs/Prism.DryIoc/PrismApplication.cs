// Stand-in for Prism.DryIoc's PrismApplication and its container: a small reflection container
// that makes registered types (singletons once), named registrations, and concrete types that
// were never registered, filling constructor parameters from itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using Prism.Ioc;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();
    }

    public class DryIocContainerExtension : IContainerExtension
    {
        private sealed class Registration
        {
            public Type Implementation;
            public bool Singleton;
            public object Instance;
        }

        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();

        public IContainerRegistry RegisterInstance(Type type, object instance)
            => Add(type, null, new Registration { Implementation = instance.GetType(), Singleton = true, Instance = instance });

        public IContainerRegistry RegisterSingleton(Type from, Type to)
            => Add(from, null, new Registration { Implementation = to, Singleton = true });

        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
            => Add(from, name, new Registration { Implementation = to });

        public object Resolve(Type type) => Resolve(type, null);

        public object Resolve(Type type, string name)
        {
            Registration registration;
            lock (_registrations) _registrations.TryGetValue((type, name), out registration);
            if (registration == null)
            {
                if (name != null) throw new InvalidOperationException($"Nothing is registered as {type.Name} under the name '{name}'.");
                if (!IsConstructible(type)) throw new InvalidOperationException($"{type.FullName} is not registered and cannot be made.");
                return Create(type);
            }
            if (!registration.Singleton) return Create(registration.Implementation);
            lock (registration)
                return registration.Instance ?? (registration.Instance = Create(registration.Implementation));
        }

        private IContainerRegistry Add(Type type, string name, Registration registration)
        {
            lock (_registrations) _registrations[(type, name)] = registration;
            return this;
        }

        private bool CanResolve(Type type)
        {
            lock (_registrations)
                if (_registrations.ContainsKey((type, null))) return true;
            return IsConstructible(type);
        }

        private static bool IsConstructible(Type type)
            => type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
               && type.GetConstructors().Length > 0;

        /// <summary>Uses the public constructor with the most parameters that can all be filled.</summary>
        private object Create(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                if (!parameters.All(p => p.HasDefaultValue || CanResolve(p.ParameterType))) continue;
                var arguments = parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            throw new InvalidOperationException($"No constructor of {type.FullName} can be filled from the container.");
        }
    }
}
