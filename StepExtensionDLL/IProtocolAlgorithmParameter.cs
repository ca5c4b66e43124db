using System;

namespace StepExtensionDLL
{
    public interface IProtocolAlgorithmParameter
    {
        /// <summary>
        /// Identifies the parameter to the user.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Target type for parsing Value; fixed for the parameter's lifetime.
        /// </summary>
        Type ValueType { get; }
        /// <summary>
        /// The value of the parameter in string format.
        /// The parser must be able to convert this string to the <see cref="ValueType"/>.
        /// This interface does not allow changing the value type.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// A description of what this parameter does, displayed to the user.
        /// </summary>
        string Description { get; }
    }
}
