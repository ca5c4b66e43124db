using System;
using System.Collections.Generic;
using StepExtensionDLL;

namespace StepExtensionExample
{
    /// <summary>
    /// The extension author's side: an 8-bit additive checksum of the message bytes before the
    /// field, starting from the InitialValue parameter.
    /// </summary>
    public class AdditiveChecksum : IProtocolAlgorithm
    {
        private readonly ProtocolAlgorithmParameter m_initialValue;

        public AdditiveChecksum()
        {
            m_initialValue = new ProtocolAlgorithmParameter("InitialValue", typeof(byte), "0",
                                                            "The value the sum starts from.");
            Parameters = new IProtocolAlgorithmParameter[] { m_initialValue };
        }

        public string Id
        {
            get { return "example.additive-checksum-8"; }
        }

        public string Name
        {
            get { return "Additive checksum (8-bit)"; }
        }

        public string Description
        {
            get { return "Sum of the message bytes before the field, modulo 256."; }
        }

        public IEnumerable<IProtocolAlgorithmParameter> Parameters { get; }

        /// <summary>
        /// The range is every bit before the field; a field at bit 0 has nothing to cover.
        /// </summary>
        public bool GetComputeRange(int length, int fieldStartBit, int fieldEndBit, out int rangeStartBit, out int rangeEndBit)
        {
            rangeStartBit = 0;
            rangeEndBit = fieldStartBit - 1;
            return fieldStartBit > 0;
        }

        public byte[] GetComputeData(byte[] data, int fieldStartBit, int fieldEndBit)
        {
            byte[] covered = new byte[fieldStartBit / 8];
            Array.Copy(data, covered, covered.Length);
            return covered;
        }

        public byte[] Compute(byte[] data, int length, int fieldStartBit, int fieldEndBit)
        {
            byte sum = byte.Parse(m_initialValue.Value);
            for (int i = 0; i < length; i++)
            {
                sum = (byte)(sum + data[i]);
            }
            return new byte[] { sum };
        }
    }

    /// <summary>
    /// The host's side: describes the algorithm and uses it to fill a message's checksum field.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            IProtocolAlgorithm algorithm = new AdditiveChecksum();
            Console.WriteLine("Id: " + algorithm.Id);
            Console.WriteLine("Name: " + algorithm.Name);
            Console.WriteLine("Description: " + algorithm.Description);
            foreach (IProtocolAlgorithmParameter parameter in algorithm.Parameters)
            {
                Console.WriteLine("Parameter " + parameter.Name + " (" + parameter.ValueType.Name + ") = "
                    + parameter.Value + ": " + parameter.Description);
            }

            // Four payload bytes, then the checksum field in bits 32 to 39.
            byte[] message = new byte[] { 0x10, 0x20, 0x30, 0x41, 0x00 };
            WriteField(algorithm, message, 32, 39);

            foreach (IProtocolAlgorithmParameter parameter in algorithm.Parameters)
            {
                parameter.Value = "255";
                Console.WriteLine("Parameter " + parameter.Name + " set to " + parameter.Value);
            }
            WriteField(algorithm, message, 32, 39);

            WriteField(algorithm, message, 0, 7);
        }

        /// <summary>
        /// Computes the field over the range the algorithm picks, writes it into the message and
        /// prints the message in hex; prints the refusal when the algorithm gives no range.
        /// </summary>
        private static void WriteField(IProtocolAlgorithm algorithm, byte[] message, int fieldStartBit, int fieldEndBit)
        {
            int rangeStart, rangeEnd;
            if (!algorithm.GetComputeRange(message.Length, fieldStartBit, fieldEndBit, out rangeStart, out rangeEnd))
            {
                Console.WriteLine("Field at bit " + fieldStartBit + ": range refused, nothing to cover");
                return;
            }
            byte[] data = algorithm.GetComputeData(message, fieldStartBit, fieldEndBit);
            byte[] field = algorithm.Compute(data, data.Length, fieldStartBit, fieldEndBit);
            field.CopyTo(message, fieldStartBit / 8);
            Console.WriteLine("Bits " + rangeStart + "-" + rangeEnd + " give field " + BitConverter.ToString(field)
                + ", message " + BitConverter.ToString(message));
        }
    }
}
