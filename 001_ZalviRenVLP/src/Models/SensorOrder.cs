/*
 * Holds one sensor's display position and visibility. The three-argument constructor leaves Id
 * null, and it can then only be set through its property.
 */
namespace ZalviRen.VLP.Models
{
    public class SensorOrder
    {
        public string Id { get; set; }

        public int SensorId { get; set; }

        public int Order { get; set; }

        public bool Visible { get; set; }

        public SensorOrder()
        {

        }

        public SensorOrder(int sensorId, int order, bool visible)
        {
            SensorId = sensorId;
            Order = order;
            Visible = visible;
        }
    }
}
