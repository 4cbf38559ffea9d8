/*
 * Declares IconStreamsHeader, five unsigned 32-bit fields in sequential layout.
 */
namespace CyraRa
{
    public struct IconStreamsHeader
        {
            public uint cbSize;
            public uint unknown1;
            public uint unknown2;
            public uint count;
            public uint unknown3;
        };
}
