// Stand-in for the Advanced Inspector editor plug-in: its attributes only (they change nothing at run time).
using System;

namespace AdvancedInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DescriptorAttribute : Attribute
    {
        public DescriptorAttribute(string name, string description) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class AdvancedInspectorAttribute : Attribute { }
}
