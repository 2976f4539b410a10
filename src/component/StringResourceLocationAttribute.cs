using System;

namespace Infragistics
{
    /// <summary>
    /// Names the embedded string resources of the assembly that SR reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal sealed class StringResourceLocationAttribute : Attribute
    {
        /// <summary>
        /// Location is a resource base name, as RegisterMetadata's assembly attribute gives it.
        /// </summary>
        public StringResourceLocationAttribute(string location)
        {
            this.Location = location;
        }

        public string Location { get; private set; }
    }
}
