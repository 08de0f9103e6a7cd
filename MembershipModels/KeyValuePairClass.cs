/*
 * Holds one string key and one string value, with an empty constructor and one that sets both.
 */
namespace MembershipModels
{
    public class KeyValuePairClass
    {
        public KeyValuePairClass()
        {}

        public KeyValuePairClass(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
