// ReSharper disable once CheckNamespace
namespace IxriRel
{
    /// <summary>
    /// Refresh does nothing here, so items are never loaded.
    /// </summary>
    public class WebServiceLogReader : LogReader
    {
        public override void Refresh()
        {
        }

    }
}
