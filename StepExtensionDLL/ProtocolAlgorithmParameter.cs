/*
 * Holds one algorithm parameter as a name, value type, string value and description; only the
 * value can change after construction, since the interface asks for a settable Value.
 */
using System;

namespace StepExtensionDLL
{
    public class ProtocolAlgorithmParameter : IProtocolAlgorithmParameter
    {
        public ProtocolAlgorithmParameter(string name, Type valueType, string value, string description)
        {
            Name = name;
            ValueType = valueType;
            // The string is stored as given; nothing here checks that it converts to ValueType.
            Value = value;
            Description = description;
        }

        /// <see cref="IProtocolAlgorithmParameter.Name"/>
        public string Name { get; }

        /// <see cref="IProtocolAlgorithmParameter.ValueType"/>
        public Type ValueType { get; }

        /// <see cref="IProtocolAlgorithmParameter.Value"/>
        public string Value { get; set; }

        /// <see cref="IProtocolAlgorithmParameter.Description"/>
        public string Description { get; }
    }
}
