using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A named logger; each class keeps one in a static field.
    /// </summary>
    public class Logger
    {
        private string mName;

        public Logger(string inName)
        {
            mName = inName;
        }
    }

    /// <summary>
    /// A block's parameters in a fixed order, saved with the test.
    /// </summary>
    [Serializable]
    public class ObjectList : List<object>
    {
    }
}
