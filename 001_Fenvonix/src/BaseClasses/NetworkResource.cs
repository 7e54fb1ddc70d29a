using System.Runtime.InteropServices;

namespace Fenvonix.BaseClasses
{
    /// <summary>
    /// WNetUseConnection 에 넘기는 네트워크 자원 정보 (Windows NETRESOURCE 구조체)
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct NetworkResource
    {
        public uint Scope;
        public uint Type;
        public uint DisplayType;
        public uint Usage;
        public string LocalName;
        public string RemoteName;
        public string Comment;
        public string Provider;
    }
}
