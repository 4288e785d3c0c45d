/*
 * Common contract for a serial device link, implemented by FCCommunication and
 * ModbusRTUCommunication. It offers typed reads and writes addressed by register number and index,
 * the command and status words, and disconnecting.
 */
using System;

namespace Configurator.Communications
{
    public interface IFVCSerialCommunication:IDisposable
    {
        byte ReadByte(UInt16 addr, byte index);
        UInt16 ReadUInt16(UInt16 addr, byte index);
        UInt32 ReadUInt32(UInt16 addr, byte index);
        Int16 ReadInt16(UInt16 addr, byte index);
        Int32 ReadInt32(UInt16 addr, byte index);
        String ReadString(UInt16 startAddress, Byte index, Int32 length);

        /// <summary>
        /// These two overloads differ only in address type. In ModbusRTUCommunication the int
        /// overload skips index selection and the write timeout.
        /// </summary>
        void WriteByte(int addr, byte index, byte value);
        void WriteByte(UInt16 addr, byte index, byte value);
        void WriteUInt16(UInt16 addr, byte index, UInt16 value);
        void WriteUInt32(UInt16 addr, byte index, UInt32 value);
        void WriteInt16(UInt16 addr, byte index, Int16 value);
        void WriteInt32(UInt16 addr, byte index, Int32 value);

        void WriteCommandWord(UInt16 word, UInt16 speed);
        UInt16 ReadStatusWord();
        void Disconnect();
    }
}
