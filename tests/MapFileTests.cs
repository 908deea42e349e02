/*
 * Checks how MapFile creates, saves, loads, merges and rotates maps and their layer files. Each
 * test gets its own temporary store folder, which is made in the constructor and deleted in
 * Dispose. A map is created from a white PNG or a video clip, and its base, fog, art and thumbnail
 * files are read back to check their sizes and pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FogofDM;
using Xunit;

namespace Tests
{
    public class MapFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        readonly string store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public MapFileTests() { Directory.CreateDirectory(store); }

        public void Dispose() { Directory.Delete(store, true); }

        /// <summary>A white still image of 200 x 100 in the store.</summary>
        FileInfo WhiteImage()
        {
            var file = new FileInfo(Path.Combine(store, "cave.png"));
            using (var bmp = new Bitmap(200, 100))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
                bmp.Save(file.FullName, ImageFormat.Png);
            }
            return file;
        }

        static Bitmap Read(FileInfo file)
        {
            // Copying into a new Bitmap releases the file, which Image.FromFile would otherwise
            // keep locked.
            using (var img = Image.FromFile(file.FullName)) return new Bitmap(img);
        }

        [Fact]
        public void CreateStaticMapWritesSettingsThumbnailFogAndArt()
        {
            var map = MapFile.CreateMap(store, WhiteImage(), "tab", MapFileType.Static);

            // The settings file is named after the source file plus ".xml" and sits beside it.
            Assert.True(File.Exists(Path.Combine(store, "cave.png.xml")));
            Assert.Equal(new Size(200, 100), map._MapSettings.Size);
            // The thumbnail is always 140 x 110, whatever the source shape; 200 x 100 fitted by
            // aspect would be 140 x 70.
            Assert.Equal(new Size(140, 110), Read(map.ThumbnailFile()).Size);
            using (var fog = Read(map.FogFile()))
            using (var art = Read(map.ArtFile()))
            {
                Assert.Equal(new Size(200, 100), fog.Size);
                Assert.Equal(new Size(200, 100), art.Size);
                // Fog starts as opaque black and art starts fully transparent.
                Assert.Equal(Color.Black.ToArgb(), fog.GetPixel(10, 10).ToArgb());
                Assert.Equal(0, art.GetPixel(10, 10).A);
            }
        }

        [Fact]
        public void CreateAnimatedMapTakesSizeAndThumbnailFromTheVideo()
        {
            var video = new FileInfo(Path.Combine(store, "clip.mp4"));
            // The clip is copied from the test binaries into the store.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clip.mp4"), video.FullName);

            var map = MapFile.CreateMap(store, video, "tab", MapFileType.Animated);

            Assert.True(map.SettingsFile().Exists);
            // The map size of 160 x 120 comes from the video frames.
            Assert.Equal(new Size(160, 120), map._MapSettings.Size);
            Assert.Equal(new Size(140, 110), Read(map.ThumbnailFile()).Size);
            Assert.Equal(new Size(160, 120), Read(map.FogFile()).Size);
            Assert.Equal(new Size(160, 120), Read(map.ArtFile()).Size);
        }

        [Fact]
        public void CreateMapOfUnknownTypeThrowsAndWritesNoSettings()
        {
            var image = WhiteImage();
            // Assert.Throws needs the exact type, so CouldNotDetermine throws a plain Exception.
            Assert.Throws<Exception>(() => MapFile.CreateMap(store, image, "tab", MapFileType.CouldNotDetermine));
            // Nothing is written when creation fails.
            Assert.False(File.Exists(image.FullName + ".xml"));
        }

        [Fact]
        public void SaveKeepsRelativePathsAndLoadRebuildsAbsoluteFiles()
        {
            var map = MapFile.CreateMap(store, WhiteImage(), "tab", MapFileType.Static);
            map.IsFogOff = true;
            map.Save();

            // The saved XML holds no store path, so file references are stored as relative paths.
            Assert.DoesNotContain(store, File.ReadAllText(map.SettingsFile().FullName));
            // Load joins those relative paths with the given store to rebuild the same absolute
            // files.
            var loaded = MapFile.Load(store, map.SettingsFile());
            Assert.True(loaded.IsFogOff);
            Assert.Equal("tab", loaded._MapTab);
            Assert.Equal(map.BaseFile().FullName, loaded.BaseFile().FullName);
            Assert.Equal(map.FogFile().FullName, loaded.FogFile().FullName);
            Assert.Equal(map.ArtFile().FullName, loaded.ArtFile().FullName);
            Assert.Equal(map.ThumbnailFile().FullName, loaded.ThumbnailFile().FullName);
            Assert.Equal(map.SettingsFile().FullName, loaded.SettingsFile().FullName);
        }

        [Fact]
        public void MergedMapShowsFogByScreen()
        {
            var map = MapFile.CreateMap(store, WhiteImage(), "tab", MapFileType.Static);

            var dm = (Bitmap)map.GetMergedMap(ScreenType.DMScreen);
            // White under 70% black fog is 255 * 0.3, about 77, hence the range 70 to 85.
            Assert.InRange(dm.GetPixel(10, 10).R, 70, 85);   // white under 70% black
            var player = (Bitmap)map.GetMergedMap(ScreenType.PlayerScreen);
            // Players see the fog as solid black.
            Assert.Equal(0, player.GetPixel(10, 10).R);
            map.IsFogOff = true;
            var off = (Bitmap)map.GetMergedMap(ScreenType.PlayerScreen);
            // With fog off, players see the white base.
            Assert.Equal(255, off.GetPixel(10, 10).R);

            // GIF loads with an indexed pixel format; the merge still works and covers it with
            // player fog.
            var gif = new FileInfo(Path.Combine(store, "hall.gif"));
            using (var bmp = new Bitmap(20, 10)) bmp.Save(gif.FullName, ImageFormat.Gif);
            var indexed = MapFile.CreateMap(store, gif, "tab", MapFileType.Static);
            Assert.Equal(0, ((Bitmap)indexed.GetMergedMap(ScreenType.PlayerScreen)).GetPixel(5, 5).R);
        }

        [Fact]
        public void RotateMapTurnsEveryLayerAndSwapsTheSize()
        {
            var map = MapFile.CreateMap(store, WhiteImage(), "tab", MapFileType.Static);

            map.RotateMap();

            Assert.Equal(new Size(100, 200), map._MapSettings.Size);
            Assert.Equal(new Size(100, 200), Read(map.BaseFile()).Size);
            Assert.Equal(new Size(100, 200), Read(map.FogFile()).Size);
            Assert.Equal(new Size(100, 200), Read(map.ArtFile()).Size);
            // The thumbnail turns too, from 140 x 110 to 110 x 140.
            Assert.Equal(new Size(110, 140), Read(map.ThumbnailFile()).Size);
        }
    }
}
