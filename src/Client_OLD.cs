using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class Client_OLD : MonoBehaviour
{
    public NetworkManager_OLD manager;              //main unity script that manages the scene as a whole
    [Tooltip("Port the server should be listening on.")]
    public int serverPort = 3333;
    public string serverIP = "127.0.0.1";

    public AvatarUpdate myAvatar;

    TcpClient client;               //client used to connect to a server
    bool clientRunning = true;

    #region Client Initialization Functions
    private async void Start()
    {
        manager = NetworkManager_OLD.instance;
        bool runTest = true;
        if (manager.networkType.Equals(e_NetworkType.Client))
        {
           runTest = (await Task.WhenAny(ServerConnection(serverIP,serverPort,true), ClientStopped())).Result; 
           if(runTest)
           {
               runTest = manager.PrepareSceneLoad();
           }
        }
        while(runTest)
        {
            runTest = (await Task.WhenAny(ServerConnection(serverIP,serverPort), ClientStopped())).Result;
            //Task.delay(value) will cooperatively yield a few times a second. This allows the thread to continue
            //to process server responses. Smaller delays will not yield before finishing function, making end function unresponsive
            await Task.Delay(5);
        }
    }

    public void InitializeClient(NetworkManager_OLD man, string ip, int port)
    {
        manager = man;
        serverIP = ip;
        serverPort = port;
    }

    //https://riptutorial.com/csharp/example/2934/tcpclient
    private async Task<bool> ServerConnection(string ip, int port, bool initialConnection = false)//takes server ip and port
    {
        client = null;
        NetworkStream stream = null;//stream used to send data to server of "type" of request
        try
        {
            // Create a TcpClient.
            // Note, for this client to work you need to have a TcpsServer 
            // connected to the same address as specified by the server, port
            // combination.
            client = new TcpClient();
            int timeout = manager.timeout;

            string message = "";
            string responseData = "";
            Byte[] data = null;
            Int32 bytes = 0;

            await client.ConnectAsync(ip, port);
            stream = client.GetStream();

            Task writeTask;
            bool connected = true;
            bool reading = true;
            bool requestID = true;
            while (connected)
            {
                //write first
                if(initialConnection)
                {
                    message = manager.RequestScene();
                }
                else
                {
                    if (requestID)
                    {
                        message = "";
                        if(manager.networkType == e_NetworkType.Host)
                        {
                            message = manager.RequestID(true);
                        }
                        else
                        {
                            message = manager.RequestID(false);
                        }
                        requestID = false;
                    }
                    else
                    {
                        manager.queuedCommands.Add("AvatarUpdate");
                        message = manager.SendCommands();
                    }
                }
               
                data = System.Text.Encoding.ASCII.GetBytes(message);
                //send a message to server:
                writeTask = stream.WriteAsync(data, 0, data.Length);
                if (await Task.WhenAny(writeTask, Task.Delay(timeout)) == writeTask)
                {// stream written.
                    Debug.LogFormat("Sent: {0}", message);
                }
                else
                {
                    connected = false;
                }

                //read reply
                data = new Byte[256];
                reading = true;
                responseData = "";
                while (reading)
                {
                    Task<int> readTask = stream.ReadAsync(data, 0, data.Length);//returns the number of bytes read
                    if (await Task.WhenAny(readTask, Task.Delay(timeout)) == readTask)
                    {// data read.
                        bytes = await readTask;
                        responseData += System.Text.Encoding.ASCII.GetString(data, 0, bytes);
                        int lastIndex = responseData.Length - 1;
                        if (bytes == 0)//ended reading from stream.
                        {
                            connected = false;
                            reading = false;
                        }
                        if (lastIndex >= 0 && responseData[lastIndex] == NetworkDataProtocol.INDICATOR_ENDOFMESSAGE)
                        {
                            //responses must end with the end of message indicator
                            responseData = responseData.Remove(lastIndex);
                            reading = false;
                        }
                    }
                    else
                    {
                        connected = false;
                        reading = false;
                    }
                }
                if (!connected)
                {
                    break;
                }
                manager.ReceiveCommands(responseData);
                if(initialConnection)//break after first connection
                {
                    client.Close();
                }
                connected = client.Connected;
            }
        }
        catch (ArgumentNullException e)
        {
            Debug.LogErrorFormat("ArgumentNullException: {0}", e);
        }
        catch (SocketException e)
        {
            clientRunning = false;
            NetworkManager_OLD.instance.PopUpEvent.Invoke("Could not connect to the server. Ensure the server is running and that you have the correct IP address.");
            Debug.LogErrorFormat("SocketException: {0}", e);
        }
        catch (IOException e)
        {
            Debug.LogErrorFormat("IOException: {0}", e);
        }
        catch (ObjectDisposedException e)
        {
            Debug.LogErrorFormat("ObjectDisposedException: {0}", e);
        }
        finally
        {
            if(!initialConnection)
            {
                NetworkManager_OLD.instance.PopUpEvent.Invoke("Connection to the Server has been lost.");
            }
            try
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (client != null)
                {
                    client.Close();
                    client = null;
                }
            }
            catch(Exception e)
            {
                Debug.LogErrorFormat("Exception closing client: {0}", e.StackTrace);
            }
        }
        return clientRunning;
    }
    #endregion

    private void OnDestroy()
    {
        ForceClientDisconnect();
    }

    public void ForceClientDisconnect()
    {
        clientRunning = false;
        try
        {
            client.Close();
        }
        catch
        {
            ;//do nothing. Client already closed.
        }
    }
    #region Thread Safeties - Run client until client stopped status changes to false/exception is thrown/enterDownTime is initiated.
    private async Task<bool> ClientStopped()
    {
        while (clientRunning)
        {
            await Task.Delay(3000);//yield and allow other threads to use time.
        }
        return false;//if running is ever false, return false.
    }
    #endregion
}
