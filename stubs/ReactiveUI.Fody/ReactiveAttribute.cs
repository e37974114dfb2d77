// Stand-in for ReactiveUI.Fody's [Reactive] attribute (ReactiveUI.Fody is not served). The
// attribute alone: nothing weaves change notifications into the marked properties.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
