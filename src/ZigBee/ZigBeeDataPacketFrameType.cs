/*
 * Maps each XBee API frame type to its frame-type byte, so a byte read from a frame can be cast
 * straight to this enum. By the well-known XBee API, values below 0x80 are frames sent to the
 * module (transmit requests and AT commands), and values from 0x80 up are frames the module sends
 * back (received packets, responses and status).
 */
namespace ZigBeeOp.ZigBee
{
    /// <summary>
    /// The API frame types, each with its frame-type byte, the first byte of the frame data.
    /// </summary>
    public enum ZigBeeDataPacketFrameType
    {
        Transmit_Request_64_Bits_Address = 0x00,
        Transmit_Request_16_Bits_Address = 0x01,
        AT_Command = 0x08,
        AT_Command_Queue_Parameter_Value = 0x09,
        ZigBee_Transmit_Request = 0x10,
        Explicit_Addressing_ZigBee_Command = 0x11,
        Remote_AT_Command = 0x17,
        Receive_Packet_64_Bits_Address = 0x80,
        Receive_Packet_16_Bits_Address = 0x81,
        RX_Packet_IO_data_64bitsAddr = 0x82,
        RX_Packet_IO_data_16bitsAddr = 0x83,
        AT_Command_Response = 0x88,
        Transmit_Status = 0x89,
        Modem_Status = 0x8A,
        Transmit_StatusOf_0x8B = 0x8B,
        ZigBee_Receive_packet = 0x90,
        ZigBee_Explicit_Rx_Indicator = 0x91,
        ZigBee_IO_Data_Sample_Rx_Indicator = 0x92,
        XBee_Sensor_Read_Indicator = 0x94,
        Node_Identification_Indicator = 0x95,
        Remote_AT_Command_Response = 0x97
    }
}
