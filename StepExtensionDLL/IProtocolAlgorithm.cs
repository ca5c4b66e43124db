using System.Collections.Generic;

namespace StepExtensionDLL
{
    public interface IProtocolAlgorithm
    {
        /// <summary>
        /// A globally-unique and persistent ID for the algorithm.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The display name of the algorithm.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// A description of the algorithm, displayed to the user.
        /// </summary>
        string Description { get; }

        IEnumerable<IProtocolAlgorithmParameter> Parameters { get; }
        /// <summary>
        /// Picks the message bits the algorithm covers for a field spanning the given start and end
        /// bits; the out values hold the chosen range.
        /// </summary>
        bool GetComputeRange(int length, int fieldStartBit, int fieldEndBit, out int rangeStartBit, out int rangeEndBit);
        byte[] GetComputeData(byte[] data, int fieldStartBit, int fieldEndBit);
        /// <summary>
        /// Computes the field's value from the given data and length.
        /// </summary>
        byte[] Compute(byte[] data, int length, int fieldStartBit, int fieldEndBit);
    }
}
