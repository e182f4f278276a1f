/*
 * Declares the request and response shapes for the account endpoints. Each request class carries
 * its endpoint path in the RequestMsg attribute. Each response derives from ResBase, echoes the
 * request it answers in a request field and adds the server's results. Auth1Response's token and
 * account feed a Login1Request, and Login1Response's jwt and userId are kept after login.
 */
using Google.Protobuf;
using GameFramework.Net;
using DalveTec.Network;
using DalveTec.UI.MenuCommon;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityGameFramework.Runtime;
using DalveTec.Data;

namespace DalveTec.Account
{
    [RequestMsg(URL = "account/install")]
    public class InstallRequest
    {
        public string guid;
        public string deviceId;
        public PlatformType platformType;
    }

    public class InstallResponse : ResBase
    {
        public InstallRequest request;
    }
    
    /// <summary>
    /// /account/create
    /// </summary>
    [RequestMsg(URL = "account/create")]
    public class CreateRequest
    {
        public string token;
        public string gameName;
        public string guid;
    }

    public class CreateResponse : ResBase
    {
        public CreateRequest request;
    }

    
    /// <summary>
    /// /account/login1
    /// </summary>
    [RequestMsg(URL = "account/login1")]
    public class Login1Request
    {
        public string token;
        public string guid;
        /// <summary>
        /// Pipe-separated key:value list assembled by Auth1Handler, such as "os:3|width:1920|".
        /// </summary>
        public string deviceInfo;
    }

    public class Login1Response : ResBase
    {
        public Login1Request request;
        /// <summary>
        /// Assigned to the channel's jwt by Login1Handler when errno is 0.
        /// </summary>
        public string jwt;
        public long userId;
        public long timeStamp;
    }
    
    /// <summary>
    /// /account/auth1协议
    /// </summary>

    [RequestMsg(URL = "account/auth1")]
    public class Auth1Request
    {
        public string account;
    }

    public class Auth1Response : ResBase
    {
        public Auth1Request request;
        public string token;
        public string account;
    }
}
