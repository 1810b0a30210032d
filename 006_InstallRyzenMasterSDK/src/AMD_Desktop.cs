/*
 * Holds the one product ID that IsSupportRyzenMaster accepts.
 */
namespace InstallRyzenMasterSDK
{
    class AMD_Desktop
    {
        public enum Support_RyzenMaster_AMD : int
        {
           NH5xAx = 0x000050F0,
        }
    }
}
