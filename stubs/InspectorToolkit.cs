// Stands in for InspectorToolkit here: editor-only inspector attributes, which change nothing at
// run time.
using System;

namespace InspectorToolkit
{
    public class AutoFindAttribute : Attribute
    {
        public AutoFindAttribute(string name = null)
        {
        }
    }

    public class ConditionalFieldAttribute : Attribute
    {
        public ConditionalFieldAttribute(string fieldName, bool inverse = false, params object[] compareValues)
        {
        }
    }

    public class ShowInInspectorAttribute : Attribute
    {
    }
}
