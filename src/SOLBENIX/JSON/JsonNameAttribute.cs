using System;

namespace SOLBENIX.JSON
{
    /// <summary>
    /// Used to specify a JSONified name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonNameAttribute : Attribute
    {
        /// <summary>
        /// Initializes the json key name that will be used when an instance of this class is serialized.
        /// </summary>
        public JsonNameAttribute(string name)
        {
            // The name is stored unchanged with no null or empty check, and only this constructor
            // sets it.
            Name = name;
        }

        /// <summary>
        /// Gets the name that will be serialized to json.
        /// </summary>
        public string Name { get; private set; }
    }
}
