namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// The first byte of every VLP frame. A frame is four bytes: this type, then three payload
    /// bytes, unused ones 0. Settings carry their value in the second byte, a PIN goes into the
    /// second and third bytes (low byte first), and a message group is a header frame holding the
    /// number of grouped commands, followed by their frames.
    /// </summary>
    public enum VLPCommandType : byte
    {
        SYNC_COMMAND = 0x01,
        UNLOCK_COMMAND = 0x02,
        LOCK_COMMAND = 0x03,
        MESSAGE_GROUP_COMMAND = 0x04,
        RESET_COMMAND = 0x05,
        TEST_MODE_COMMAND = 0x06,
        OCCUPANCY_DELAY_COMMAND = 0x07,
        DIM_TO_OFF_DELAY_COMMAND_VALUE = 0x08,
        PHOTOCELL_MODE_COMMAND = 0x09,
        WRITE_SET_POINT_COMMAND = 0x0A,
        DARK_SET = 0x0B,
        GDH_DAYLIGHT_SET_POINT = 0x0C,
        GDH_DARKNESS_SET_POINT = 0x0D,
        ON_DIM_LEVEL_COMMAND_VALUE = 0x0E,
        MAX_DIM_LEVEL_COMMAND_VALUE = 0x0F,
        MIN_DIM_LEVEL_COMMAND_VALUE = 0x10
    }
}
