/*
 * An exception that carries an object name, readable inside the assembly and set only within the
 * class.
 */
using System;

namespace AccdbMerge.Scripting
{
   public class InvalidObjectException : Exception
    {
        private string objectName;

        internal string ObjectName
        {
            get { return objectName; }
            private set { objectName = value; }
        }
    }
}
