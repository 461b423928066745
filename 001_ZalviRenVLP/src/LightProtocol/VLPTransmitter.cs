/*
 * Encodes VLP commands as flash pulse durations and hands them to the light data sender. Every bit
 * of every data byte becomes an on-time followed by a fixed off-time.
 */
using ZalviRen.VLP.LightProtocol.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol
{
    public class VLPTransmitter
    {
        private ILightDataSender lightDataSender;

        public VLPTransmitter(ILightDataSender lightDataSender)
        {
            this.lightDataSender = lightDataSender;
        }

        const int LOW_BIT_DURATION_MS = 40;
        const int HIGH_BIT_DURATION_MS = 140;
        const int OFF_PERIOD_DURATION_MS = 40;
        const int BITS_PER_BYTE = 8;

        /// <summary>
        /// Bytes are encoded in command order, then in each command's Data order. The whole list is
        /// sent as one sequence, so the sender receives two entries per bit.
        /// </summary>
        public Task Transmit(List<VLPCommand> commands)
        {
            var bitSequence = new List<int>();

            foreach (var command in commands)
            {
                foreach (var data in command.Data)
                {
                    FillBits(data, bitSequence);
                }
            }

            return lightDataSender.SendAsync(bitSequence);
        }

        /// <summary>
        /// Bits go least significant first: a 1 gives 140 ms on, a 0 gives 40 ms on, each followed
        /// by 40 ms off. Example: 0x05 starts 140,40, 40,40, 140,40, then five more 40,40 pairs,
        /// for 16 entries per byte.
        /// </summary>
        private static void FillBits(byte segment, List<int> lightSequence)
        {
            for (var j = 0; j < BITS_PER_BYTE; j++)
            {
                if ((segment & 0x01) == 0x01)
                {
                    lightSequence.Add(HIGH_BIT_DURATION_MS);
                }
                else
                {
                    lightSequence.Add(LOW_BIT_DURATION_MS);
                }

                lightSequence.Add(OFF_PERIOD_DURATION_MS);

                segment >>= 1;
            }
        }
    }
}
