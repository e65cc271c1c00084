/*
 * Serializable mutable holder for three typed values, set together by the constructor and
 * changeable one at a time through the properties.
 */
using System;

namespace Raltanex.Utils
{
    [Serializable]
    public class GenericTrio<TFirstObject, TSecondObject, TThirdObject>
    {
        private TFirstObject _firstObject;
        private TSecondObject _secondObject;
        private TThirdObject _thirdObject;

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

        public TThirdObject ThirdObject
        {
            get { return _thirdObject; }
            set { _thirdObject = value; }
        }

        public GenericTrio(TFirstObject firstObject, TSecondObject secondObject, TThirdObject thirdObject)
        {
            _firstObject = firstObject;
            _secondObject = secondObject;
            _thirdObject = thirdObject;
        }

        /// <summary>
        /// Only the first value is shown, so a null first value makes this throw.
        /// </summary>
        public override string ToString()
        {
            return _firstObject.ToString();
        }
    }
}
