// Stand-in for Visual Studio's COM objects: the plumbing. Each host object is a small plain class
// (a Stand); a transparent proxy (RealProxy) of the real interop interface forwards every call by
// member name (properties as get_X/set_X, events as add_X/remove_X) to that class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace AddinHost
{
    /// <summary>
    /// Base of every stand-in object: the interfaces it answers to and its cached proxy.
    /// </summary>
    public abstract class Stand
    {
        private readonly Type[] _interfaces;
        private object _proxy = null;

        protected Stand(params Type[] interfaces)
        {
            _interfaces = interfaces;
        }

        internal bool StandsFor(Type type)
        {
            return _interfaces.Any(i => type.IsAssignableFrom(i));
        }

        /// <summary>The object handed to the add-in, cast to the first interface.</summary>
        public object Proxy
        {
            get
            {
                if (_proxy == null)
                {
                    _proxy = new StandProxy(_interfaces[0], this).GetTransparentProxy();
                }
                return _proxy;
            }
        }

        /// <summary>The stand behind a proxy, null for an omitted argument, or the object itself.</summary>
        public static object Unwrap(object value)
        {
            if (value is System.Reflection.Missing)
            {
                return null;
            }
            StandProxy real = value != null && RemotingServices.IsTransparentProxy(value) ? RemotingServices.GetRealProxy(value) as StandProxy : null;
            return real != null ? real.Target : value;
        }

        /// <summary>The proxy for a stand, or the object itself.</summary>
        public static object Wrap(object value)
        {
            Stand stand = value as Stand;
            return stand != null ? stand.Proxy : value;
        }
    }

    /// <summary>
    /// Forwards each interface call by name to the public member of the same name and arity.
    /// A member the stand does not have throws NotImplementedException, naming it.
    /// </summary>
    internal class StandProxy : RealProxy, IRemotingTypeInfo
    {
        internal readonly Stand Target;

        internal StandProxy(Type type, Stand target)
            : base(type)
        {
            Target = target;
        }

        public string TypeName
        {
            get { return GetProxiedType().FullName; }
            set { }
        }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsAssignableFrom(GetProxiedType()) || Target.StandsFor(fromType);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args.Select(Stand.Unwrap).ToArray();
            try
            {
                MethodInfo method = FindMethod(call.MethodName, args);
                if (method == null)
                {
                    throw new NotImplementedException("Visual Studio stand-in: " + Target.GetType().Name + " has no " + call.MethodName);
                }
                object result = method.Invoke(Target, args);
                // A by-ref argument goes back as it came, in the full argument list.
                return new ReturnMessage(Stand.Wrap(result), args.Select(Stand.Wrap).ToArray(), args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private MethodInfo FindMethod(string name, object[] args)
        {
            // Object's own members (ToString, Equals, GetHashCode) are answered by the stand too.
            foreach (MethodInfo method in Target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name == name && parameters.Length == args.Length
                    && parameters.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
                {
                    return method;
                }
            }
            return null;
        }
    }
}
