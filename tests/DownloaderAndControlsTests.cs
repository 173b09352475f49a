using System.Drawing;
using System.IO;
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

                Assert.False(downloader.DownLoad(http.Url, "missing.txt", local.Combine("missing.txt"), true));
                Assert.False(File.Exists(local.Combine("missing.txt")));

                Assert.True(downloader.FullUriDownLoad(http.Url + "dir/a.txt", "a.txt", local.Combine("sub/a.txt")));
                Assert.Equal("contents of a", File.ReadAllText(local.Combine("sub/a.txt")));
            }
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

                button.UpdateButtonImage();
                Assert.Same(button.ButtonImage, button.Image);

                button.Enabled = false;
                button.UpdateButtonImage();
                Assert.Same(button.ButtonDisabledImage, button.Image);
            }
        }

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
