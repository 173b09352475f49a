/*
 * Tests FileDownloader against a local folder server and against a raw socket server that cuts its
 * answers short, and checks how two custom controls draw. The cut-off server answers a fixed
 * series of four connections, so the resume test passes only if the downloader keeps retrying
 * until it holds the whole body.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AutomaticUpdateAgent;
using VelroZa.Controls;
using Xunit;

namespace UpdateAgent.Tests
{
    public class FileDownloaderTests
    {
        [Fact]
        public void AMissingFileWithoutTryingIsNotDownloadedAndAWholeUrlIs()
        {
            using (TestFolder server = new TestFolder())
            using (TestFolder local = new TestFolder())
            using (FolderServer http = new FolderServer(server.Path))
            {
                server.Write("dir/a.txt", "contents of a");
                FileDownloader downloader = new FileDownloader();

                // With true as the last argument, a missing file returns false and leaves no file
                // behind.
                Assert.False(downloader.DownLoad(http.Url, "missing.txt", local.Combine("missing.txt"), true));
                Assert.False(File.Exists(local.Combine("missing.txt")));

                // FullUriDownLoad takes the whole URL; the target's folder sub did not exist and
                // must be created.
                Assert.True(downloader.FullUriDownLoad(http.Url + "dir/a.txt", "a.txt", local.Combine("sub/a.txt")));
                Assert.Equal("contents of a", File.ReadAllText(local.Combine("sub/a.txt")));
            }
        }

        /// <summary>
        /// Answers four requests for body: the first two are cut off by a reset after 0 and 1500
        /// bytes, the third ends 1000 bytes early, the fourth is whole. A Range request gets the rest.
        /// </summary>
        private static void ServeCutOff(TcpListener listener, byte[] body)
        {
            // Stopping the listener makes AcceptSocket throw, which ends this thread quietly
            // through the catch.
            try
            {
                // Body bytes sent in the first three answers; the fourth sends everything from
                // start.
                int[] sent = { 0, 1500, 1000 };
                for (int answer = 0; answer < 4; answer++)
                    using (Socket client = listener.AcceptSocket())
                    {
                        byte[] request = new byte[4096];
                        // The request is read with one Receive and searched for a Range start;
                        // without one, start is 0.
                        Match range = Regex.Match(Encoding.ASCII.GetString(request, 0, client.Receive(request)), @"Range: bytes=(\d+)-");
                        int start = range.Success ? int.Parse(range.Groups[1].Value) : 0;
                        // 200 for a request from the start, 206 for a resumed one. Content-Length
                        // always announces the rest from start, so a short send leaves that answer
                        // incomplete.
                        client.Send(Encoding.ASCII.GetBytes((start == 0 ? "HTTP/1.1 200 OK" : "HTTP/1.1 206 Partial Content") +
                            "\r\nContent-Length: " + (body.Length - start) + "\r\nConnection: close\r\n\r\n"));
                        // A downloader that resumes from what it holds gets 0 bytes, then 1500,
                        // then asks from 1500 and gets 1000 of the announced 2500, then asks from
                        // 2500 and gets the last 1500: 4000 in all.
                        client.Send(body, start, answer < 3 ? sent[answer] : body.Length - start, SocketFlags.None);
                        if (answer < 2)
                        {
                            Thread.Sleep(300);
                            // A zero linger time makes disposing the socket send a reset instead
                            // of a normal close; the pause before it gives the client time to take
                            // in what was sent.
                            client.LingerState = new LingerOption(true, 0);
                        }
                    }
            }
            catch (SocketException)
            {
            }
        }

        [Fact]
        public void AFileTheServerCutsOffIsResumedToItsEnd()
        {
            byte[] body = new byte[4000];
            // A fixed seed gives the same body on every run.
            new Random(1).NextBytes(body);
            // Port 0 lets the system pick a free port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() => ServeCutOff(listener, body)) { IsBackground = true }.Start();
            using (TestFolder local = new TestFolder())
            {
                bool downloaded = false;
                // The download runs on its own thread so that the 30-second Join turns a hang into
                // a failed test.
                Thread download = new Thread(() => downloaded = new FileDownloader().DownLoad(
                    "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/", "a.bin", local.Combine("a.bin"), false));
                download.IsBackground = true;
                download.Start();
                Assert.True(download.Join(30000), "the download did not end");
                Assert.True(downloaded);
                Assert.Equal(body, File.ReadAllBytes(local.Combine("a.bin")));
            }
            listener.Stop();
        }
    }

    public class ControlsTests
    {
        [Fact]
        public void AdvancedButtonShowsTheDisabledImageOnlyWhenDisabled()
        {
            using (AdvancedButton button = new AdvancedButton())
            {
                button.ButtonImage = new Bitmap(2, 2);
                button.ButtonDisabledImage = new Bitmap(2, 2);

                // The image is chosen from the Enabled state at the time of the call.
                button.UpdateButtonImage();
                Assert.Same(button.ButtonImage, button.Image);

                button.Enabled = false;
                button.UpdateButtonImage();
                Assert.Same(button.ButtonDisabledImage, button.Image);
            }
        }

        /// <summary>
        /// Renders the control and takes its top-right pixel as the background; any pixel of a
        /// different colour counts as painting.
        /// </summary>
        private static bool PaintsAnything(AnimationCheckBox checkBox)
        {
            using (Bitmap bitmap = new Bitmap(checkBox.Width, checkBox.Height))
            {
                checkBox.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                Color background = bitmap.GetPixel(checkBox.Width - 1, 0);
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y) != background)
                            return true;
                return false;
            }
        }

        [Fact]
        public void AnimationCheckBoxPaintsItsBoxOnlyWhenNotUnchecked()
        {
            using (AnimationCheckBox checkBox = new AnimationCheckBox())
            {
                checkBox.Width = 40;
                checkBox.CHECKSTATE = AnimationCheckBox.ANICHECKSTATE.UNCHECKED;
                Assert.False(PaintsAnything(checkBox));

                checkBox.CHECKSTATE = AnimationCheckBox.ANICHECKSTATE.CHECKED;
                Assert.True(PaintsAnything(checkBox));
            }
        }
    }
}
