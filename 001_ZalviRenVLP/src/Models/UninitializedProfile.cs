/*
 * A Profile subclass built from a sensor, adding no members.
 */
namespace ZalviRen.VLP.Models
{
    public class UninitializedProfile : Profile
    {
        public UninitializedProfile(Sensor sensor) : base(sensor)
        {
        }
    }
}
