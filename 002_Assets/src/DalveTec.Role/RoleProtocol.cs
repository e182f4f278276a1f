/*
 * Declares the role sync request, whose response lists RoleInfo, and the openFile request, which
 * names a role, one of its files and a placement index; the openFile response only echoes the
 * request.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using System.Collections.Generic;
using Google.Protobuf.Collections;
namespace DalveTec.Role
{
    /// <summary>
    /// /Role/sync协议
    /// </summary>
    [RequestMsg(URL = "Role/sync")]
    public class SyncRequest
    {
    }

    public class SyncResponse : ResBase
    {
        public SyncRequest request;
        public List<RoleInfo> data;
    }

    /// <summary>
    /// /Role/openFile协议
    /// </summary>
    [RequestMsg(URL = "Role/openFile")]
    public class OpenFileRequest
    {
        public int roleId;
        public int roleFileId;
        public int filePlaceIndex;
    }

    public class OpenFileResponse : ResBase
    {
        public OpenFileRequest request;
    }
}
