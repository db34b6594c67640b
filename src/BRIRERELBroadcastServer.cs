/*
 * Broadcasts a password over UDP by carrying it in the lengths of the packets rather than in their
 * bytes. Each character becomes one packet size, framed by a fixed header, a type, a length and a
 * checksum. Starting runs a coroutine on a helper object that sends the whole size sequence, then
 * waits 0.025 seconds and repeats until stopped. Running reflects whether that coroutine exists.
 */
using System.Linq;

using System.Net;
using System.Net.Sockets;

using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Base.TOOL;

public class BRIRERELBroadcastServer
{
    const int REMOTE_PORT = 20607;
    const int LOCAL_PORT = 30607;

    /// <summary>
    /// Divisor for Encode: each run of 20 byte values maps onto a block of 40 sizes.
    /// </summary>
    const int ENCODE_START_OFFSET = 20;

    private Coroutine mSendCoroutine;

    private string mPsk;

    private readonly UdpClient mUdpClient;
    private readonly IPEndPoint mBroadcastEndPoint;

    private CoroutineTool mCoroutineTool;

    public bool Running {  get { return mSendCoroutine != null; } }

    enum BRIRERELSendMessageType
    {
        SSID = 1,
        Password = 2,
        MultiCastIP = 4,
        LocalIP = 8
    }

    public BRIRERELBroadcastServer()
    {
        // Bound to a fixed local port, so construction throws a SocketException if that port is
        // already in use.
        mUdpClient = new UdpClient(new IPEndPoint(IPAddress.Any, LOCAL_PORT));
        mUdpClient.EnableBroadcast = true;

        mBroadcastEndPoint = new IPEndPoint(IPAddress.Broadcast, REMOTE_PORT);

        if (BRIRERELPlatform.MacOS || BRIRERELPlatform.Windows)
        {
            IPAddress[] localIps = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
            foreach (var ip in localIps)
            {
                Debug.Log("IPAddress: " + ip.ToString());
            }
        }
    }

    public void StartBoardcast(string pwd)
    {
        // Does nothing while already running, so a new password takes effect only after
        // StopBoardcast.
        if (mSendCoroutine == null)
        {
            mPsk = pwd;
            if(mCoroutineTool == null)
            {
                mCoroutineTool = CoroutineTool.CreateCoroutineTool("BRIRERELBroadcastServer");
            }
            mSendCoroutine = mCoroutineTool.StartCoroutine(SendRunloop());
        }
    }

    public void StopBoardcast()
    {

        if (mSendCoroutine != null)
        {
            mCoroutineTool.StopCoroutine(mSendCoroutine);
            CoroutineTool.DeleteCoroutineTool(mCoroutineTool);
            mSendCoroutine = null;
        }
    }

    IEnumerator SendRunloop()
    {
        int[] pskSendSize = GetSendSizeOfMessage(BRIRERELSendMessageType.Password, mPsk);
        PrintSendSize(pskSendSize);
        // Only the length of each send matters, and the zeroed contents are never filled in; the
        // buffer grows when an encoded size exceeds 512, e.g. byte 255 encodes to 558.
        byte[] buffer = new byte[512];

        while (true)
        {
            foreach (var send_size in pskSendSize)
            {
                if (send_size > buffer.Length)
                {
                    buffer = new byte[send_size];
                }
                mUdpClient.Send(buffer, send_size, mBroadcastEndPoint);
            }
 

            yield return new WaitForSeconds(0.025f);
        }
    }

    int[] GetSendSizeOfMessage(BRIRERELSendMessageType type, string message)
    {
        if (string.IsNullOrEmpty(message))
            message = "";


        int index = 0;
        // Four header sizes, the type, the length, one size per character and the checksum give
        // Length + 7 entries.
        int[] sendSize = new int[message.Length + 7];

        sendSize[index++] = 23;
        sendSize[index++] = '+';    //0x2B;
        sendSize[index++] = 23;
        sendSize[index++] = '+';    //0x2B;
        sendSize[index++] = Encode((byte)type);
        sendSize[index++] = Encode((byte)message.Length);

        foreach (var c in message)
        {
            // Each char is cast to byte, so only its low eight bits are encoded.
            sendSize[index++] = Encode((byte)c);
        }

        sendSize[index++] = Encode(GetChecksum(message));

        return sendSize;
    }

    int Encode(byte b)
    {
        // Example: 65 gives group 3 and index 5, so the size is 0x3F + 120 + 5 = 188; the smallest
        // result is 63.
        int group = b / ENCODE_START_OFFSET;
        int index = b % ENCODE_START_OFFSET;
        return (0x3F + (group * (ENCODE_START_OFFSET * 2) + index));
    }

    byte GetChecksum(string data)
    {
        byte checksum = 0;
        foreach (char c in data)
        {
            // Byte addition wraps modulo 256, so the checksum is the sum of each char's inverted
            // low byte.
            checksum += (byte)~c;
        }
        return checksum;
    }

    void PrintSendSize(IEnumerable<int> sendSize)
    {
        string printString = sendSize.Aggregate("", (current, size) => current + ("  " + size));
        Debug.Log("SendSize: " + printString);
    }
}
