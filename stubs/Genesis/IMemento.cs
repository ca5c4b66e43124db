// Stand-in for the Genesis framework's memento: only the members that
// ManualTestData calls.

namespace Genesis
{
    /// <summary>
    /// Holds named values for saving and restoring an object's state.
    /// </summary>
    public interface IMemento
    {
        double GetDouble(string name);
        int GetInteger(string name);
        string GetString(string name);
        void PutDouble(string name, double value);
        void PutInteger(string name, int value);
        void PutString(string name, string value);
    }
}
