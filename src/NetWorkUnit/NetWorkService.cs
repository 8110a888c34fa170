/*
 * Runs one TCP connection for NetworkManager, identified by index. Worker threads turn the connect
 * result, each received packet and any read failure into actions on a concurrent queue. OnLoop
 * runs on the main thread, executes those actions in order and checks the connect timeout. Every
 * queued action carries the TcpClient it came from and is dropped once that client is no longer
 * m_Client, so events from a closed or replaced connection never reach the callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityCommon;
using UnityEngine;
using UpdateSystem;

namespace NetWorkUnit
{
    /// <summary>
    /// 一条 TCP 连接。数据包格式 [int32 长度][int32 协议id][包体]，长度为包体字节数。
    /// 收包在线程上进行，所有回调都在主线程的 OnLoop 里。
    /// </summary>
    public class NetWorkService : ILoopAble
    {
        public int index;

        TcpClient m_Client;
        bool m_Connecting;
        float m_ConnectStart;
        ConcurrentQueue<Action> m_MainThread = new ConcurrentQueue<Action>();

        public NetWorkService(int index)
        {
            this.index = index;
        }

        public void Connect(string address, int port)
        {
            // Disconnect makes any earlier connection's events stale. The new client is kept in a
            // local so that the continuation and the reader thread can later be matched against
            // m_Client.
            Disconnect();
            TcpClient client = new TcpClient();
            m_Client = client;
            m_Connecting = true;
            m_ConnectStart = Time.realtimeSinceStartup;
            client.ConnectAsync(address, port).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    string error = t.Exception.GetBaseException().Message;
                    m_MainThread.Enqueue(() => OnConnectFinished(client, error));
                    return;
                }
                m_MainThread.Enqueue(() => OnConnectFinished(client, null));
                // The reader starts right after the success action is queued, so packets queue
                // behind it and OnConnectFinished runs first.
                new Thread(() => ReadLoop(client)) { IsBackground = true }.Start();
            });
        }

        /// <summary>
        /// Ignored when the connect was replaced or has already timed out, since Disconnect clears
        /// m_Connecting.
        /// </summary>
        void OnConnectFinished(TcpClient client, string error)
        {
            if (client != m_Client || !m_Connecting)
            {
                return;
            }
            m_Connecting = false;
            if (error != null)
            {
                m_Client = null;
                client.Close();
                OnError(error);
            }
        }

        public void Disconnect()
        {
            if (m_Client != null)
            {
                m_Client.Close();
                m_Client = null;
            }
            m_Connecting = false;
        }

        /// <summary>
        /// Reads with BinaryReader, so both int32 fields are little-endian; a frame with length 4,
        /// id 1001 and four body bytes is 12 bytes long. A stream that ends mid-frame throws
        /// EndOfStreamException, which is reported as connection closed. A negative length makes
        /// ReadBytes throw, and its message is reported. Closing the client also ends the loop, but
        /// the queued action then finds the client differs from m_Client and does nothing.
        /// </summary>
        void ReadLoop(TcpClient client)
        {
            try
            {
                BinaryReader reader = new BinaryReader(client.GetStream());
                while (true)
                {
                    int length = reader.ReadInt32();
                    int id = reader.ReadInt32();
                    byte[] body = reader.ReadBytes(length);
                    if (body.Length < length)
                    {
                        throw new EndOfStreamException();
                    }
                    m_MainThread.Enqueue(() => OnPacket(client, id, body));
                }
            }
            catch (Exception e)
            {
                m_MainThread.Enqueue(() =>
                {
                    if (client == m_Client)
                    {
                        m_Client = null;
                        client.Close();
                        OnError(e is EndOfStreamException ? "connection closed" : e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// The packet is handed over through NetworkManager's PacketId, PacketName and PacketBody
        /// fields, which the handler must read during the call because the next packet overwrites
        /// them. An unknown id is logged and skipped without closing the connection.
        /// </summary>
        void OnPacket(TcpClient client, int id, byte[] body)
        {
            if (client != m_Client)
            {
                return;
            }
            string name = Singleton<NetWorkProtocolParser>.Instance().GetName(id);
            if (name == null)
            {
                Debug.LogError("NetWorkService: unknown protocol id " + id);
                return;
            }
            NetworkManager manager = NetworkManager.Instance;
            manager.PacketId = id;
            manager.PacketName = name;
            manager.PacketBody = body;
            if (manager.OnSocketCommunicate != null)
            {
                manager.OnSocketCommunicate();
            }
        }

        void OnError(string error)
        {
            Debug.LogWarning("NetWorkService " + index + " error: " + error);
            if (NetworkManager.Instance.OnSocketError != null)
            {
                NetworkManager.Instance.OnSocketError(index, error);
            }
        }

        public void OnLoop()
        {
            Action action;
            while (m_MainThread.TryDequeue(out action))
            {
                action();
            }
            // webRequestTimeout is compared with realtimeSinceStartup, so it is in seconds. On
            // timeout, Disconnect clears m_Connecting and m_Client, so a late connect result is
            // ignored.
            if (m_Connecting && Time.realtimeSinceStartup - m_ConnectStart > UpdateDefines.webRequestTimeout)
            {
                Disconnect();
                if (NetworkManager.Instance.OnSocketTimeout != null)
                {
                    NetworkManager.Instance.OnSocketTimeout(index);
                }
            }
        }
    }
}
