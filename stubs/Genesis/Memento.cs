// Stand-in for the Genesis framework's memento: keeps each value in memory
// under its name.

using System.Collections.Generic;

namespace Genesis.Mementos
{
    /// <summary>
    /// Keeps each value put under its name and gives it back on the matching get.
    /// </summary>
    public class Memento : IMemento
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public double GetDouble(string name)
        {
            return (double)m_values[name];
        }

        public int GetInteger(string name)
        {
            return (int)m_values[name];
        }

        public string GetString(string name)
        {
            return (string)m_values[name];
        }

        public void PutDouble(string name, double value)
        {
            m_values[name] = value;
        }

        public void PutInteger(string name, int value)
        {
            m_values[name] = value;
        }

        public void PutString(string name, string value)
        {
            m_values[name] = value;
        }
    }
}
