/*
 * Lets any string, even a null reference, call IsNullOrEmpty as an instance-style method.
 */
namespace IxriRel
{
    public static class ExtensionMethods
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
