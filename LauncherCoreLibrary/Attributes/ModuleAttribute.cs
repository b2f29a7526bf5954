using System;

namespace LauncherCoreLibrary.Attributes
{
    /// <summary>
    /// Describes how a module is loaded; AlwaysLoad asks for it at every start.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAttribute : Attribute
    {
        public bool AlwaysLoad { get; set; }
    }
}
