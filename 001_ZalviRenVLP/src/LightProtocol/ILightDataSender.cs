/*
 * Contract for asynchronously sending a list of integers as one sequence.
 */
using ZalviRen.VLP.LightProtocol.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol {
    public interface ILightDataSender {
        Task SendAsync(List<int> sequence);
    }
}
