/*
 * A chat bubble for a file the user sends. It shows the user's own avatar and the file name, can
 * slide into place, and streams the file to a contact over TCP on a background task. Each transfer
 * uses the same wire format: a fixed 268-byte header, then the raw file bytes. The header holds
 * the file length in 8 bytes from BitConverter, in machine byte order, followed by the UTF-8 file
 * name. The size label is filled from the worker thread through the Dispatcher, and shows failure
 * text if any step throws.
 */
using HomeWorking.Models;
using HomeWorking.Universals;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace HomeWorking.Views.CustomControls
{
    /// <summary>
    /// FileMsgBubbleRight.xaml 的交互逻辑
    /// </summary>
    public partial class FileMsgBubbleRight : UserControl
    {
        /// <summary>
        /// The contact to send to; only its TcpFileIp and TcpPort are used, as the connection
        /// target.
        /// </summary>
        private ContactInfo ci;
        private string filePath;
        private string fileName;
        private bool isAnim;
        /// <summary>
        /// Guards the transfer. It is set on the UI thread before the task starts, so a later
        /// Loaded raise refreshes avatar, animation and name but never opens a second connection.
        /// </summary>
        private bool isSent;
        /// <summary>
        /// Only stores its arguments. The send starts in UserControl_Loaded, on the first Loaded
        /// raise only.
        /// </summary>
        public FileMsgBubbleRight(string path,string name,ContactInfo contactInfo,bool ani=true)
        {
            InitializeComponent();
            ci = contactInfo;
            filePath = path;
            fileName = name;
            isAnim = ani;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //加载本人头像
            if (!string.IsNullOrEmpty(GlobalData.GetAvatar()))
            {
                this.imgAvatar.Source = FileCache.ImageCache(GlobalData.GetAvatar(), FileCache.ImageType.Avatars);
            }
            //执行动画
            if (isAnim)
            {
                // The bubble starts shifted down by its own rendered height and slides up to its
                // place.
                TranslateAnimationY(this.UCTrans, this.ActualHeight);
            }
            tbFileName.Text = fileName;
            if (isSent)
            {
                return;
            }
            isSent = true;
            // The work runs on a thread-pool task, so connecting, reading and writing never block
            // the UI thread; every exception is handled inside it.
            Task task = new Task(() =>
            {
                // These are declared outside the try so the finally block can close them.
                TcpClient c = null;
                NetworkStream stream = null;
                try
                {
                    //连接接收者
                    c = new TcpClient();
                    c.Connect(ci.TcpFileIp, ci.TcpPort);
                    stream = c.GetStream();
                    using (FileStream filestream = new FileStream(filePath, FileMode.Open, FileAccess.Read))//以只读方式打开文件
                    {
                        long FileLength = filestream.Length;
                        // The size label belongs to the UI thread, so it is set through Invoke,
                        // which also waits for it. Units step by 1024: 1,572,864 bytes is not
                        // below 1,048,576 but is below 1 GiB, so it shows "1.50MB".
                        this.Dispatcher.Invoke(() => {
                            if (FileLength < 1024 * 1024)
                            {
                                this.tbFileSize.Text = (Convert.ToDouble(FileLength) / 1024).ToString("0.00") + "KB";
                            }
                            else if (FileLength < 1024 * 1024 * 1024 * 1L)
                            {
                                this.tbFileSize.Text = (Convert.ToDouble(FileLength) / 1024 / 1024).ToString("0.00") + "MB";
                            }
                            else if (FileLength < 1L * 1024 * 1024 * 1024 * 1024)
                            {
                                this.tbFileSize.Text = (Convert.ToDouble(FileLength) / 1024 / 1024 / 1024).ToString("0.00") + "GB";
                            }
                            else if (FileLength < 1L * 1024 * 1024 * 1024 * 1024 * 1024)
                            {
                                this.tbFileSize.Text = (Convert.ToDouble(FileLength) / 1024 / 1024 / 1024 / 1024).ToString("0.00") + "TB";
                            }
                            else
                            {
                                this.tbFileSize.Text = (Convert.ToDouble(FileLength) / 1024 / 1024 / 1024 / 1024 / 1024).ToString("0.00") + "PB";
                            }
                        });
                        // Files no larger than TcpFileSplitSize are sent from one buffer. Larger
                        // ones are read and written one chunk at a time, so the whole file is
                        // never held in memory.
                        if (FileLength > GlobalData.TcpFileSplitSize) //大于指定大小
                        {
                            // With a split size of 1,000 and a 2,500-byte file, this gives 2 full
                            // chunks and a 500-byte tail. Convert.ToInt32 throws OverflowException
                            // if either value exceeds int, and the catch below logs it and shows
                            // the failure.
                            int splitTimes = Convert.ToInt32(FileLength / GlobalData.TcpFileSplitSize);
                            int lastPackageSize = Convert.ToInt32(FileLength % GlobalData.TcpFileSplitSize);
                            //先发送一个标头
                            byte[] head = new byte[268];
                            // The first 8 header bytes are the long length in machine byte order.
                            byte[] fileLength = BitConverter.GetBytes(FileLength);
                            byte[] name = Encoding.UTF8.GetBytes(fileName);
                            // This copies the 8 length bytes, then name bytes, up to 268 bytes in
                            // all, so at most 260 name bytes fit. A 5-byte name such as "a.txt"
                            // fills bytes 0 to 12 and leaves 13 to 267 zero.
                            for (int i = 0; i < Math.Min(fileLength.Length + name.Length, head.Length); i++)
                            {
                                if (i < 8)
                                {
                                    head[i] = fileLength[i];
                                }
                                else
                                {
                                    head[i] = name[i - 8];
                                }
                            }
                            // All 268 bytes are written whatever the name length, so the header
                            // always has a fixed size.
                            stream.Write(head, 0, head.Length);
                            //直接循环发送所有数据包
                            for (int i = 0; i < splitTimes; i++)
                            {
                                byte[] b = new byte[GlobalData.TcpFileSplitSize];
                                // Each chunk seeks to i times the split size. Multiplying as long
                                // keeps offsets past 2 GB from overflowing int.
                                filestream.Position = Convert.ToInt64(i) * Convert.ToInt64(GlobalData.TcpFileSplitSize);
                                filestream.Read(b, 0, GlobalData.TcpFileSplitSize);
                                stream.Write(b, 0, b.Length);
                            }
                            //发送最后一个包
                            if (lastPackageSize > 0)
                            {
                                byte[] b = new byte[lastPackageSize];
                                // For the 2,500-byte example with 1,000-byte chunks, this seeks to
                                // 2,000 and sends the last 500 bytes.
                                filestream.Position = Convert.ToInt64(splitTimes) * Convert.ToInt64(GlobalData.TcpFileSplitSize);
                                filestream.Read(b, 0, lastPackageSize);
                                stream.Write(b, 0, b.Length);
                            }
                        }
                        else //小于指定大小
                        {
                            // This builds the same fixed header as the chunked branch.
                            byte[] head = new byte[268];
                            byte[] fileLength = BitConverter.GetBytes(FileLength);
                            byte[] name = Encoding.UTF8.GetBytes(fileName);
                            for (int i = 0; i < Math.Min(fileLength.Length + name.Length, head.Length); i++)
                            {
                                if (i < 8)
                                {
                                    head[i] = fileLength[i];
                                }
                                else
                                {
                                    head[i] = name[i - 8];
                                }
                            }
                            stream.Write(head, 0, head.Length);
                            // In this branch FileLength is at most TcpFileSplitSize, so the file
                            // is read into a single array.
                            byte[] bytes = new byte[FileLength];
                            filestream.Read(bytes, 0, Convert.ToInt32(FileLength));
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //写错误日志
                    LogHelper.WriteErrorLog("SendFileMessage", ex);
                    // On failure the size label shows the failure text in place of a size.
                    this.Dispatcher.Invoke(() => { this.tbFileSize.Text = "发送失败"; });
                }
                finally
                {
                    // Each close has its own try, so a failure closing the stream still lets the
                    // client close. Errors closing them are only logged.
                    try
                    {
                        //清理资源，断开连接
                        stream.Close();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("SendFileMessage", ex);
                    }
                    try
                    {
                        c.Close();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("SendFileMessage", ex);
                    }
                }
            });
            // Start returns at once, so the Loaded handler finishes before the transfer does.
            task.Start();
        }
        /// <summary>
        /// Animates the transform's Y from the given offset to 0. BeginAnimation replaces any
        /// animation already running on Y, and the value stays at 0 once it ends.
        /// </summary>
        private void TranslateAnimationY(TranslateTransform trans, double from)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                From = from,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.2), //持续时间0.2秒
                AccelerationRatio = 0.2, //效果缓入
                DecelerationRatio = 0.1 //效果缓出
            };
            //开始动画，第一个参数是一个属性，第二个参数是一个动画
            trans.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
        }
    }
}
