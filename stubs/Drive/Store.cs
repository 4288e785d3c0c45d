// Stand-in drive: its memory. 16-bit registers by (register, array index) and a note of which registers
// were last written as the first of a 32-bit pair. Nothing is preset: unwritten reads 0.
using System.Collections.Generic;

namespace Drive
{
    internal class Store
    {
        private readonly Dictionary<(long, int), ushort> _words = new Dictionary<(long, int), ushort>();
        private readonly HashSet<(long, int)> _wide = new HashSet<(long, int)>();

        public ushort Get(long register, int index)
        {
            _words.TryGetValue((register, index), out var value);
            return value;
        }

        public uint Get32(long register, int index) => (uint)(Get(register, index) << 16 | Get(register + 1, index));

        public bool IsWide(long register, int index) => _wide.Contains((register, index));

        /// <summary>A 16-bit value in one register.</summary>
        public void Set(long register, int index, ushort value)
        {
            _words[(register, index)] = value;
            _wide.Remove((register, index));
        }

        /// <summary>A 32-bit value in two registers, high word first.</summary>
        public void Set32(long register, int index, uint value)
        {
            _words[(register, index)] = (ushort)(value >> 16);
            _words[(register + 1, index)] = (ushort)value;
            _wide.Add((register, index));
        }
    }
}
