namespace GameCore
{
    /// <summary>
    /// Reads values from byte buffers, little-endian, moving the offset past what was read.
    /// </summary>
    public static class CMemoryManager
    {
        public static int ReadInt(byte[] data, ref int offset)
        {
            int value = System.BitConverter.ToInt32(data, offset);
            offset += 4;
            return value;
        }
    }
}
