// Plain stand-in for MonoMod.RuntimeDetour (Hook), written from Lash's calls; not MonoMod's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MonoMod.RuntimeDetour
{
    public class Hook : IDisposable
    {
        static readonly List<Hook> active = new List<Hook>();
        readonly MethodBase source; readonly Delegate target;
        public Hook(MethodBase from, Delegate to)
        {
            source = from ?? throw new ArgumentNullException(nameof(from)); target = to ?? throw new ArgumentNullException(nameof(to));
            // The hook takes orig, then the instance (unless static), then the method's own parameters.
            if (to.GetType().GetMethod("Invoke").GetParameters().Length != from.GetParameters().Length + (from.IsStatic ? 1 : 2))
                throw new ArgumentException("Hook delegate does not match " + from.DeclaringType + "." + from.Name);
            active.Add(this);
        }
        public void Dispose() => active.Remove(this);
        // The stand-in game calls a hookable method through this: each hook on it (the latest outermost) gets an orig
        // delegate running the next one in, down to the real method.
        internal static Action<T, A> Wrap<T, A>(MethodBase method, Action<T, A> real)
        {
            foreach (var h in active.ToArray())
                if (h.source.Equals(method))
                {
                    var inner = real; var d = h.target;
                    real = (o, a) => { try { d.DynamicInvoke(inner, o, a); } catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); } };
                }
            return real;
        }
    }
}
