/*
 * Network constants: the port and a 16384-byte maximum message size.
 */
namespace uniNetwork
{
    public static class Config
    {
        public const int PORT = 62964;
        public const int MAX_MESSAGE_SIZE = 16384; // 0x4000 

    }
}
