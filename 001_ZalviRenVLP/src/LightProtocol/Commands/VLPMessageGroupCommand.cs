using System.Collections.Generic;

namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// Several settings sent as one message: a MESSAGE_GROUP_COMMAND header frame holding the
    /// number of grouped commands, then their frames in the order they were added.
    /// </summary>
    public class VLPMessageGroupCommand : VLPCommand
    {
        private List<VLPCommand> commands = new List<VLPCommand>();

        public void AddCommandToGroup(VLPCommand command)
        {
            commands.Add(command);
        }

        public byte[] Data
        {
            get
            {
                var data = new List<byte> { (byte)VLPCommandType.MESSAGE_GROUP_COMMAND, (byte)commands.Count, 0, 0 };
                foreach (var command in commands)
                {
                    data.AddRange(command.Data);
                }
                return data.ToArray();
            }
        }
    }
}
