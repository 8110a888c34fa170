/*
 * Keeps NetWorkService objects keyed by their index and routes Connect and Disconnect to them. It
 * also stores three callbacks given through the setters: one for packet communication, and one
 * each for socket errors and timeouts, which report the connection number.
 */
using System;
using System.Collections.Generic;

namespace NetWorkUnit
{
    /// <summary>
    /// 按序号管理网络连接，保存 Lua 设置的回调。
    /// </summary>
    public class NetworkManager : NetworkManagerBase
    {
        public static NetworkManager Instance
        {
            get { return UnityCommon.Singleton<NetworkManager>.Instance(); }
        }

        Dictionary<int, NetWorkService> m_Services = new Dictionary<int, NetWorkService>();

        public Action OnSocketCommunicate;
        public OnSocketErrorEventDelegate OnSocketError;
        public OnSocketTimeoutDelegate OnSocketTimeout;

        // 正在回调 OnSocketCommunicate 的数据包
        public int PacketId;
        public string PacketName;
        public byte[] PacketBody;

        public void SetNetWorkService(NetWorkService service)
        {
            // Registering a service under an index that is already in use replaces the old
            // service.
            m_Services[service.index] = service;
        }

        public void Connect(string address, int port, int index)
        {
            // This indexes the dictionary directly, so an unregistered index throws
            // KeyNotFoundException.
            m_Services[index].Connect(address, port);
        }

        public void Disconnect(int which)
        {
            NetWorkService service;
            // Disconnecting an unknown index does nothing.
            if (m_Services.TryGetValue(which, out service))
            {
                service.Disconnect();
            }
        }

        public void SetOnSocketCommunicateDelegate(Action callback)
        {
            // Each setter replaces the previous callback instead of adding to it; passing null
            // clears it.
            OnSocketCommunicate = callback;
        }

        public void SetOnSocketErrorEventDelegate(OnSocketErrorEventDelegate callback)
        {
            OnSocketError = callback;
        }

        public void SetOnSocketTimeoutDelegate(OnSocketTimeoutDelegate callback)
        {
            OnSocketTimeout = callback;
        }
    }
}
