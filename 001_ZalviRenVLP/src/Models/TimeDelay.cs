/*
 * Describes a selectable delay as an Id, the byte sent to the sensor, and a display text that is
 * either fixed at construction or formatted from milliseconds.
 */
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Models
{
    public class TimeDelay
    {
        public int Id { get; }
        public byte ProtocolValue { get; }
        public string Translation { get; }

        public int timeMs;
        string timeStr;

        

        /// <summary>
        /// With a non-null translation, ToString returns it unchanged and timeMs stays 0.
        /// </summary>
        public TimeDelay(int id, byte protocolValue, string translation)
        {
            this.Id = id;
            this.ProtocolValue = protocolValue;
            this.Translation = translation;
        }

        public TimeDelay(int id, byte protocolValue, int timeMs)
        {
            this.Id = id;
            this.ProtocolValue = protocolValue;
            this.timeMs = timeMs;
        }

        public override string ToString()
        {
            if (Translation != null)
            {
                return Translation;
            }
            else
            {
                // this is slow, do it on demand and cache it
                if (timeStr == null)
                {
                    if (timeMs < 10000)
                    {
                        timeStr = string.Format(Localization.TimeDelayFormatSecondsBelow10, timeMs / 1000);
                    }
                    else if (timeMs < 60000)
                    {
                        timeStr = string.Format(Localization.TimeDelayFormatSeconds, timeMs / 1000);
                    }
                    else
                    {
                        timeStr = string.Format(Localization.TimeDelayFormatMinutes, timeMs / 1000.0 / 60.0);
                    }
                }
                return timeStr;
            }
        }
    }
}
