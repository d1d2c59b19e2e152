/*
 * Runs the client side of a data sync with a server, reporting progress in a text box of a dialog
 * window. The setters first store the UI controls and a resource dictionary of messages, and
 * Connect opens a TCP connection within a 2-second limit. SendMessage then sends a key read from
 * the local database and starts a background thread that collects the reply. That thread turns the
 * reply into a DataSyncStruct through a binder that allows only listed types, then hands it to
 * DataProcess on another thread. DataProcess updates the local tables and closes the dialog. All
 * methods share the static socket and controls, and worker threads reach the UI through
 * Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Text;

namespace GarvaLor
{
    public static class NetHelper
    {
        /// <summary>
        /// Shared by Connect, SendMessage and ReceivingMessage. Connect replaces it on each call
        /// after closing the old one, and the receive thread closes it once a reply is handled or
        /// fails.
        /// </summary>
        private static Socket m_skt = null;                 //The Socket
        /// <summary>
        /// Matches ConnectWithDelegate so the blocking connect can run through BeginInvoke while
        /// Connect waits with a timeout.
        /// </summary>
        private delegate void ConnectSocketDelegate(IPEndPoint ipep, Socket sock);//Socket异步连接函数
        private static Button m_btn;
        private static TextBox m_txtInfo;
        private static ScrollViewer m_sclViewer;
        private static Window m_window;
        private static ResourceDictionary m_dic = null;
        /// <summary>
        /// Holds the most recent receive thread; each successful send replaces it.
        /// </summary>
        private static Thread m_recvThd = null;

        public interface Init
        {
            void InitObject();
        }

        /// <summary>
        /// These setters store the objects that every status message later uses. All of them must
        /// be set before Connect or SendMessage, which use them directly.
        /// </summary>
        public static void SetButton(Button objBtn)
        {
            m_btn = objBtn;
        }

        public static void SetTextBox(TextBox objTextBox)
        {
            m_txtInfo = objTextBox;
        }

        public static void SetScrollViewer(ScrollViewer sclViewer)
        {
            m_sclViewer = sclViewer;
        }

        public static void SetWindow(Window win)
        {
            m_window = win;
        }

        public static void SetResDic(ResourceDictionary resDic)
        {
            m_dic = resDic;
        }

        /// <summary>
        /// 获取本机IPV4地址
        /// </summary>
        /// <returns></returns>
        public static string GetIPv4Address()
        {
            string szHostName = Dns.GetHostName();                 //获取本地电脑登录名
            string szReturn = "";
            IPAddress[] androidAddresses = Dns.GetHostAddresses(szHostName);//根据登陆名获取Ip地址
            // The result is overwritten on each match, so with several IPv4 addresses the last one
            // listed is returned; with none, the empty string is returned.
            foreach (IPAddress ipUnit in androidAddresses)
            {
                if (ipUnit.AddressFamily == AddressFamily.InterNetwork)     //判断是否为IPV4地址
                {
                    szReturn = ipUnit.ToString();
                }
            }
            return szReturn;
        }

        #region 对象序列化保存与获取
        /// <summary>
        /// 将对象转化为二进制数组
        /// </summary>
        /// <param name="obj">要转化的对象</param> 
        public static byte[] ConvertObject2Bytes(object obj)
        {
            // Serializes the whole object graph into memory, rewinds the stream, and copies its
            // contents into an array of exactly ms.Length bytes.
            BinaryFormatter formatter = new BinaryFormatter();
            //定义一个内存流
            Stream ms = new MemoryStream();
            //设置头
            ms.Seek(0, SeekOrigin.Begin);
            //进行序列化
            formatter.Serialize(ms, obj);
            //把内存流初始化
            ms.Position = 0;
            //定义二进制数组
            byte[] objBytes = new byte[ms.Length];
            //把流写入到数组
            ms.Read(objBytes, 0, objBytes.Length);
            //返回二进制数组
            return objBytes;
        }

        /// <summary>
        /// 将二进制转化为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="buff">要转化的二进制数组</param> 
        public static T ConvertBytes2Object<T>(byte[] buff) where T : class
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder limits which types the bytes may create, and an unlisted type ends in
            // SerializationException. A result of a type other than T fails at the cast with
            // InvalidCastException.
            formatter.Binder = new SyncDataBinder();
            //定义一个内存流
            MemoryStream ms = new MemoryStream(buff);
            //设置头
            ms.Position = 0;
            //返回对象
            return (T)formatter.Deserialize(ms);
        }

        /// <summary>
        /// Lets the formatter make only the types that a DataSyncStruct holds, so the bytes
        /// received from the server cannot name any other type.
        /// </summary>
        private class SyncDataBinder : SerializationBinder
        {
            /// <summary>
            /// Only these four types may be created; any other type named in the data is refused.
            /// </summary>
            private static readonly Type[] m_types = { typeof(DataSyncStruct), typeof(ProductDetail), typeof(List<ProductDetail>), typeof(List<string>) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, Type.GetType returns null for an unknown name, and
                // IndexOf of null is -1. Unresolvable names are therefore refused the same way as
                // unlisted ones.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (Array.IndexOf(m_types, type) < 0)
                    throw new SerializationException(typeName);
                return type;
            }
        }
        #endregion


        #region 连接服务器通用方法
        /// <summary>
        /// Connect to the Remote endpoint.
        /// </summary>
        /// <param name="ipAdr">The ip address of the remote endpoint</param>
        /// <param name="iPort">The port of the remote endpoint</param>
        /// <returns>Connected return true,other return false</returns>
        public static bool Connect(IPAddress ipAdr, int iPort)
        {
            // A repeated call closes the earlier socket first, so only the newest connection is
            // kept.
            if (m_skt != null)
                m_skt.Close();
            m_skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPEndPoint ipEdd = new IPEndPoint(ipAdr, iPort);

            // Invoke lets Connect be called from a worker thread even though the text box belongs
            // to the UI thread.
            m_txtInfo.Dispatcher.Invoke(new Action(() => 
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["正在连接服务器..."]));
                    m_sclViewer.ScrollToEnd();
                }
            ));
            
            ConnectSocketDelegate connectToDel = new ConnectSocketDelegate(ConnectWithDelegate);
            // The blocking connect runs on a pool thread while the caller waits on its wait handle
            // for up to 2000 ms.
            IAsyncResult waitObj = connectToDel.BeginInvoke(ipEdd, m_skt, null, null);
            // On timeout the socket is closed and false is returned. If the connect finished in
            // time, Connected shows whether it succeeded, because ConnectWithDelegate swallows
            // errors such as a refused connection.
            if (!waitObj.AsyncWaitHandle.WaitOne(2000, false))
            {
                m_skt.Close();
                return false;
            }
            return m_skt.Connected;
        }

        private static void ConnectWithDelegate(IPEndPoint ipep, Socket sock)
        {
            try
            {
                // Any failure is ignored here; Connect reads the outcome from sock.Connected
                // instead.
                sock.Connect(ipep);
            }
            catch
            {
            }
        }
        #endregion
        #region 发送消息
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <returns></returns>
        public static bool SendMessage()
        {
            // Requires a prior Connect. The disconnected branch touches controls without Invoke,
            // so this method must run on the UI thread.
            if (null == m_skt)
                return false;
            if (!m_skt.Connected)
            {
                m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["客户端已与服务器断开连接，请重新连接服务器！"]));
                m_sclViewer.ScrollToEnd();
                m_btn.IsEnabled = true;
                m_window.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                DataTable dtLicPath;
                // Reads the key to send from the local database. If the query fails, the method
                // returns false without writing any status message.
                if(ERROR_CODE.kSuccess != DbHelper.QueryDataByQueryType(out dtLicPath, ENUM_QueryType.QueryLLogKey, ProductOem.kInvalid))
                {
                    return false;
                }

                try
                {
                    // Sends the first column of the first row as UTF-8 with no length prefix, then
                    // listens on a background thread so the UI is not blocked. An empty result
                    // throws here and is reported by the catch as a send failure. A true result
                    // means only that the request went out, not that a reply arrived.
                    m_skt.Send(Encoding.UTF8.GetBytes(dtLicPath.Rows[0][0].ToString()));
                    m_recvThd = new Thread(ReceivingMessage);
                    m_recvThd.IsBackground = true;
                    m_recvThd.Start();
                   
                }
                catch (Exception e)
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["向服务器发送数据失败！"]));
                    m_sclViewer.ScrollToEnd();
                    m_btn.IsEnabled = true;
                    m_window.Visibility = Visibility.Visible;
                    LogHelper.WriteLog("向服务器发送消息失败！" + e.Message + "\r\n" + e.StackTrace);
                    return false;
                }

            }
            return true;
        }

        private static void ReceivingMessage()
        {
            // Reads until the reply looks complete, using a 1 MiB buffer and a 10-second receive
            // timeout; a timeout throws and lands in the catch.
            int iSize = 0;
            byte[] arrRecBytes = new byte[1024 * 1024];
            List<byte> lisByte = new List<byte>();
            
            m_skt.ReceiveTimeout = 10 * 1000;
            try
            {
                // Receive returns 0 when the server closes its side, which also ends the loop.
                while ((iSize = m_skt.Receive(arrRecBytes)) > 0)
                {
                    int iArrLen = iSize;
                    // The 500 ms pause gives later segments time to arrive before Available is
                    // checked below.
                    Thread.Sleep(500);
                    for (int i = 0; i < iArrLen; i++)
                    {
                        lisByte.Add(arrRecBytes[i]);
                    }
                    // A short read ends the message only when nothing more has arrived during the
                    // wait; a reply split over several segments is read on.
                    if (iSize < arrRecBytes.Length && m_skt.Available == 0)
                    {
                        // For example, a single read of 3000 bytes is shorter than the
                        // 1048576-byte buffer; if Available is 0 after the pause, those 3000 bytes
                        // are taken as the whole message. A read that fills the buffer always
                        // continues.
                        break;
                    }
                }
                // Deserialization starts only after all bytes are gathered; a malformed or
                // disallowed payload throws and is reported by the catch.
                DataSyncStruct stuObj = ConvertBytes2Object<DataSyncStruct>(lisByte.ToArray());
                m_skt.Close();

                m_txtInfo.Dispatcher.Invoke(new Action(() =>
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["已接收到服务器数据..."]));
                    m_sclViewer.ScrollToEnd();
                }));
                // The table sync runs on its own background thread, so this receive thread ends
                // here.
                Thread thdTableSync = new Thread(DataProcess) { IsBackground = true };
                thdTableSync.Start(stuObj);

            }
            catch (Exception e)
            {
                // Any failure re-enables the button and shows the window so the user can try
                // again.
                m_txtInfo.Dispatcher.Invoke(new Action(() =>
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["服务器数据处理失败！"]));
                    m_btn.IsEnabled = true;
                    m_sclViewer.ScrollToEnd();
                    m_window.Visibility = Visibility.Visible;
                    LogHelper.WriteLog("接收服务器消息异常！" + e.Message + "\r\n" + e.StackTrace);
                }));
                
                // Frees the socket after a failure; a later Connect creates a new one.
                m_skt.Close();
            }
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="objData"></param>
        private static void DataProcess(object objData)
        {
            // ReceivingMessage always passes a DataSyncStruct here.
            DataSyncStruct stuData = objData as DataSyncStruct;
            // When no update is needed, only the product list from the reply is saved into the
            // product info, and the table sync is skipped.
            if (!stuData.IsNeedToUpdate)
            {
                ProductInfo info = PublicMethods.GetProductInfo();
                info.ProductDetail = stuData.UpdateProdcutList;
                PublicMethods.SaveProductInfo(info);
                m_txtInfo.Dispatcher.Invoke(new Action(() =>
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["客户端数据无需更新。"]));
                    m_sclViewer.ScrollToEnd();
                }));
            }
            else 
            {
                m_txtInfo.Dispatcher.Invoke(new Action(() =>
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["客户端数据更新中，请稍后..."]));
                    m_sclViewer.ScrollToEnd();
                }));
                //服务器LM_LOG表数据同步
                if (!DbHelper.SyncDataByTableNames(stuData, TableNames.LM_LOG))
                {
                    ShowErrorInfo();
                    return;
                }

                //服务器PRODUCTLIST表数据同步
                if (!DbHelper.SyncDataByTableNames(stuData, TableNames.PRODUCTLIST))
                {
                    ShowErrorInfo();
                    return;
                }

                //服务器PCINFO表数据同步
                if (!DbHelper.SyncDataByTableNames(stuData, TableNames.PCINFO))
                {
                    ShowErrorInfo();
                    return;
                }

                //服务器USERINFO表数据同步
                if (!DbHelper.SyncDataByTableNames(stuData, TableNames.USERINFO))
                {
                    ShowErrorInfo();
                    return;
                }

                // 服务器USERTITLE表数据同步
                if (!DbHelper.SyncDataByTableNames(stuData, TableNames.USERTITLE))
                {
                    ShowErrorInfo();
                    return;
                }

                //服务器PCTITLE表数据同步
                if (!DbHelper.SyncDataByTableNames(stuData, TableNames.PCTITLE))
                {
                    ShowErrorInfo();
                    return;
                }

                if (!DbHelper.UpdateLOG_LOGData(stuData))
                {
                    ShowErrorInfo();
                    return;
                }

                m_txtInfo.Dispatcher.Invoke(new Action(() =>
                {
                    m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["客户端同步数据成功！"]));
                    m_sclViewer.ScrollToEnd();
                }));
            }
            // The 1.5-second pause leaves the final status line readable before the window closes.
            Thread.Sleep(1500);
            m_window.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Setting DialogResult closes a window shown with ShowDialog. Otherwise WPF
                    // throws InvalidOperationException, and the window is hidden instead.
                    m_window.DialogResult = true;
                }
                catch
                {
                    m_window.Visibility = Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// 更新过程中出问题是的UI处理
        /// </summary>
        private static void ShowErrorInfo()
        {
            // Reports the failure and restores the button and window so the user can start again.
            // Both steps run through Invoke, so this method can be called from the sync thread.
            m_txtInfo.Dispatcher.Invoke(new Action(() =>
            {
                m_txtInfo.AppendText(string.Format("{0}:{1}\r\n", DateTime.Now, m_dic["客户端同步数据失败，请查阅日志信息。"]));
                m_sclViewer.ScrollToEnd();
            }));
            m_window.Dispatcher.Invoke(new Action(() =>
            {
                m_btn.IsEnabled = true;
                m_window.Visibility = Visibility.Visible;
            }));
        }
        #endregion
    }
}
