using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The label naming one way of programming a sensor in a sensor list row.
    /// </summary>
    public class SensorTypeLabel : Label
    {
    }
}
