/*
 * Serializable mutable pair of two typed values; ToString shows only the first, so a null first
 * value makes it throw and the second never affects the text.
 */
using System;

namespace Raltanex.Utils
{
    [Serializable]
    public class GenericDuoCBO<TFirstObject, TSecondObject>
    {
        private TFirstObject _firstObject;
        private TSecondObject _secondObject;

        public TFirstObject FirstObject
        {
            get { return _firstObject; }
            set { _firstObject = value; }
        }

        public TSecondObject SecondObject
        {
            get { return _secondObject; }
            set { _secondObject = value; }
        }

        public GenericDuoCBO(TFirstObject firstObject, TSecondObject secondObject)
        {
            _firstObject = firstObject;
            _secondObject = secondObject;
        }

        public override string ToString()
        {
            return _firstObject.ToString();
        }
    }
}
