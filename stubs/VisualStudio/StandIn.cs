// Stand-in for the IDE: makes its automation objects (DTE, Solution, Project, VSProject,
// IVsShell, IStream, ...) from a table of member name -> answer. It is used by the example and
// the tests, never by product code. A member missing from the table throws
// NotImplementedException naming it.
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;

namespace VisualStudio.StandIn
{
    public static class StandIn
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        /// <summary>
        /// Makes an object of type T (and of the other interfaces given). An answer is the value a
        /// member returns, or a Func&lt;object[], object&gt; that is called with the arguments. A
        /// property getter is named by the property's name, a setter by "set_" and the name; a
        /// setter missing from the table stores the value for the getter, and an event's "add_"
        /// missing from it stores the handler under "add_" and the event's name.
        /// </summary>
        public static T Create<T>(IDictionary<string, object> members, params Type[] alsoImplements) where T : class
        {
            return (T)Create(typeof(T), members, alsoImplements);
        }

        public static object Create(Type type, IDictionary<string, object> members, params Type[] alsoImplements)
        {
            return Generator.CreateInterfaceProxyWithoutTarget(type, alsoImplements, new TableInterceptor(members));
        }

        private sealed class TableInterceptor : IInterceptor
        {
            private readonly IDictionary<string, object> members;

            public TableInterceptor(IDictionary<string, object> members)
            {
                this.members = members;
            }

            public void Intercept(IInvocation invocation)
            {
                var name = invocation.Method.Name;
                if (name.StartsWith("get_"))
                    name = name.Substring(4);

                object answer;
                if (!this.members.TryGetValue(name, out answer) && !this.members.TryGetValue(invocation.Method.Name, out answer))
                {
                    if (name.StartsWith("add_"))
                        this.members[name] = invocation.Arguments[0];
                    else if (name.StartsWith("set_"))
                        this.members[name.Substring(4)] = invocation.Arguments.Last();
                    else
                        throw new NotImplementedException(invocation.Method.DeclaringType.Name + "." + name);
                    return;
                }

                var call = answer as Func<object[], object>;
                invocation.ReturnValue = call != null ? call(invocation.Arguments) : answer;
            }
        }
    }
}
