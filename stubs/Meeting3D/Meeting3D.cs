// Stand-in for the native 3D engine (renderer and server connection) that OfficeSceneManager and
// OfficeSceneContainer drive. It draws nothing, connects to nothing and raises no event by itself:
// it only takes the calls the program makes and keeps what SendEvent was given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Meeting3D
{
    public enum enAppCameraFormat
    {
        Jpg,
        Png
    }

    /// <summary>
    /// One event from the engine: a protocol number and its text payload.
    /// </summary>
    public unsafe class twMeeting3DEvent
    {
        private readonly ushort protocol;
        private readonly IntPtr payload;

        public twMeeting3DEvent(ushort protocol, string text)
        {
            this.protocol = protocol;
            byte[] utf8 = Encoding.UTF8.GetBytes(text ?? string.Empty);
            // Four zero bytes end the text whether it is read as ANSI or as UTF-16.
            payload = Marshal.AllocHGlobal(utf8.Length + 4);
            Marshal.Copy(utf8, 0, payload, utf8.Length);
            Marshal.Copy(new byte[4], 0, payload + utf8.Length, 4);
        }

        ~twMeeting3DEvent()
        {
            Marshal.FreeHGlobal(payload);
        }

        public ushort GetPacketProtocol()
        {
            return protocol;
        }

        /// <summary>
        /// Points at the payload's UTF-8 bytes; every read gives the same payload.
        /// </summary>
        public sbyte* ReadString()
        {
            return (sbyte*)payload;
        }
    }

    public class twMeeting3DEventListener
    {
        public virtual void OnEvent(twMeeting3DEvent e)
        {
        }
    }

    public unsafe class twMeeting3DInterface
    {
        /// <summary>
        /// Each protocol number that SendEvent was given, with its text.
        /// </summary>
        public List<KeyValuePair<int, string>> SentEvents { get; } = new List<KeyValuePair<int, string>>();

        public void Create(sbyte* dataDir)
        {
        }

        public void SetMeeting3DEventListener(twMeeting3DEventListener eventListener)
        {
        }

        public bool InitView(ulong hwnd, uint width, uint height)
        {
            return true;
        }

        public void CloseView()
        {
        }

        public void ResizeView(uint width, uint height)
        {
        }

        public void Run()
        {
        }

        public void Resume()
        {
        }

        public void SendEvent(int protocol, sbyte* text)
        {
            lock (SentEvents)
            {
                SentEvents.Add(new KeyValuePair<int, string>(protocol, Marshal.PtrToStringAnsi((IntPtr)text)));
            }
        }

        public void OnMouseLeftDown(int x, int y)
        {
        }

        public void OnMouseLeftUp(int x, int y)
        {
        }

        public void OnMouseRightDown(int x, int y)
        {
        }

        public void OnMouseRightUp(int x, int y)
        {
        }

        public void OnMouseMove(int x, int y)
        {
        }

        public void OnWheel(int x, int y, int delta)
        {
        }

        public void OnKeyDown(int keyCode)
        {
        }

        public void OnKeyUp(int keyCode)
        {
        }

        public void OnCharacter(sbyte c)
        {
        }

        public void StartLiveShow(sbyte* cameraName, sbyte* replyUrl)
        {
        }

        public void ExitLiveShow()
        {
        }

        public void UsePhotoCropFinish()
        {
        }

        public void UseCameraPhotoCropFinish()
        {
        }
    }
}
