/*
 * Event arguments carrying one untyped value, set at construction and replaceable afterwards.
 */
using System;

namespace Raltanex.Utils.Types
{
    public class ValueEventArgs : EventArgs
    {
        public object Value
        {
            get;
            set;
        }

        public ValueEventArgs(object value)
        {
            this.Value = value;
        }
    }
}
