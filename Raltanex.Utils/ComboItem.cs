/*
 * Pairs a display object with a value object; ToString renders only Text, so a null Text makes it
 * throw and Value never affects it.
 */
namespace Raltanex.Utils
{
    public class ComboItem
    {
        private object _text;

        public object Text
        {
            get { return _text; }
            set { _text = value; }
        }

        private object _value;

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public ComboItem(object text, object value)
        {
            _text = text;
            _value = value;
        }

        public override string ToString()
        {
            return _text.ToString();
        }
    }
}
