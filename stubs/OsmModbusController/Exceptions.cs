// Stand-in for the outside Modbus RTU master library: the exceptions its callers catch.
using System;

namespace OsmModbusController.Exceptions
{
    /// <summary>No complete reply within ModbusDriver.TimeOut.</summary>
    public class DeviceIsNotRespondingException : Exception
    {
        public DeviceIsNotRespondingException(string message) : base(message) { }
    }

    /// <summary>A read failed: exception reply from the device or a broken reply.</summary>
    public class RegisterReadingException : Exception
    {
        public RegisterReadingException(string message) : base(message) { }
    }

    /// <summary>A write failed: exception reply from the device or a broken reply.</summary>
    public class RegisterWritingException : Exception
    {
        public RegisterWritingException(string message) : base(message) { }
    }
}
