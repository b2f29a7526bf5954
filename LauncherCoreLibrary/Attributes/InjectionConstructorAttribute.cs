using System;

namespace LauncherCoreLibrary.Attributes
{
    /// <summary>
    /// Marks the constructor the container is meant to use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectionConstructorAttribute : Attribute
    {
    }
}
