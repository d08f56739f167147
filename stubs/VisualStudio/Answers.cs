// Part of the stand-in for Visual Studio (see Host.cs): a small table of answers, presented as any
// of the automation interfaces that the add-in calls.
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
    /// <summary>
    /// A call answers through the function registered under its name. Otherwise a property, or a
    /// method such as Item(name), answers the value stored under its name and arguments, e.g.
    /// "Name" or "Item(OpenInWebBrowser)", and a property write stores its value there.
    /// </summary>
    public class Answers : RealProxy, IRemotingTypeInfo
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly Dictionary<string, Func<object[], object>> Calls = new Dictionary<string, Func<object[], object>>();

        public Answers(Type type) : base(type) { }

        public object Proxy
        {
            get { return GetTransparentProxy(); }
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            object[] args = call.Args;
            object result = null;
            Func<object[], object> answer;
            if (Calls.TryGetValue(call.MethodName, out answer))
                result = answer(args);
            else if (call.MethodName.StartsWith("set_"))
                Values[Key(call.MethodName.Substring(4), args, args.Length - 1)] = args[args.Length - 1];
            else
                Values.TryGetValue(Key(call.MethodName.Replace("get_", ""), args, args.Length), out result);
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }

        private static string Key(string name, object[] args, int count)
        {
            for (int i = 0; i < count; i++)
                name += "(" + args[i] + ")";
            return name;
        }
    }
}
