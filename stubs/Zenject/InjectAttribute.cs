// Stand-in for Zenject's [Inject] attribute and its error type (Zenject); a plain replacement so the game's scripts run.
using System;

namespace Zenject
{
    /// <summary>Marks a field, property, method or constructor the container fills in.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>Raised when the container cannot build or fill something.</summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
