/*
 * Creates, stores and renders a fog-of-war map made of files beside the source map: the base, a
 * black fog layer, a blank art layer, a thumbnail and an XML settings file. CreateMap builds these
 * files, fills in MapSettings from the image or video frame size and saves the XML. Load reads
 * that XML back and rebuilds the FileInfo objects by putting the store path in front of the stored
 * relative paths. GetMergedMap stacks base, art and fog into one image, and RotateMap passes each
 * layer to Common.RotateImage. The store path must be set before any file setter runs, because
 * each setter strips it from the full name.
 */
using LibVLCSharp.Shared;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
namespace FogofDM
{
    [Serializable()]
    public class MapFile
    {
        /// <summary>
        /// XmlSerializer writes only public members, so this is not saved; Load sets it again from
        /// its argument. If it is null or empty, the setters' Replace call throws.
        /// </summary>
        string _MapStorePath;
        /// <summary>
        /// The FileInfo properties are private, so the XML holds only the string paths. The setter
        /// methods and AssignFileInfo keep each pair in step.
        /// </summary>
        private  FileInfo _BaseFile { get; set; }
        public string BaseFilePath { get; set; }
        private  FileInfo _FogFile { get; set; }
        public string FogFilePath { get; set; }
        private  FileInfo _ArtFile { get; set; }
        public string ArtFilePath { get; set; }
        private  FileInfo _SettingsFile { get; set; }
        public string SettingsFilePath { get; set; }
        private  FileInfo _ThumbnailFile { get; set; }
        public string ThumbnailFilePath { get; set; }
        public bool IsFogOff { get; set; }
        public string _MapTab { get; set; }
        public MapSettings _MapSettings { get; set; }
        public MapFileType _MapFileType { get; set; }
        public FileInfo BaseFile( ) { return _BaseFile; } 
        public FileInfo FogFile() { return _FogFile; }
        public FileInfo ArtFile() { return _ArtFile; }
        public FileInfo SettingsFile() { return _SettingsFile; }
        public FileInfo ThumbnailFile() { return _ThumbnailFile; }
        /// <summary>
        /// Stores the file and records its path with every occurrence of the store path removed.
        /// With store C:\Maps and file C:\Maps\castle.png, the result is \castle.png. That leading
        /// separator lets AssignFileInfo rebuild the path by plain concatenation, and the setters
        /// below work the same way.
        /// </summary>
        public FileInfo BaseFile(FileInfo basefile) 
        {
            _BaseFile = basefile;
            BaseFilePath = _BaseFile.FullName.Replace(_MapStorePath, "");
            return _BaseFile;
        }
        public FileInfo FogFile(FileInfo fogfile)
        {
            _FogFile = fogfile;
            FogFilePath = _FogFile.FullName.Replace(_MapStorePath, "");
            return _FogFile;
        }
        public FileInfo ArtFile(FileInfo artfile)
        {
            _ArtFile = artfile;
            ArtFilePath = _ArtFile.FullName.Replace(_MapStorePath, "");
            return _ArtFile;
        }
        public FileInfo SettingsFile(FileInfo settingsfile)
        {
            _SettingsFile = settingsfile;
            SettingsFilePath = _SettingsFile.FullName.Replace(_MapStorePath, "");
            return _SettingsFile;
        }
        public FileInfo ThumbnailFile(FileInfo thumbnailfile)
        {
            _ThumbnailFile = thumbnailfile;
            ThumbnailFilePath = _ThumbnailFile.FullName.Replace(_MapStorePath, "");
            return _ThumbnailFile;
        }
        /// <summary>
        /// These suffixes go after the base file name, minus its extension, to name the generated
        /// layer files.
        /// </summary>
        static string _preMap = @"";
        static string _preFog = @"_fog";
        static string _preArt = @"_art";
        static string _preThumb = @"_thumb";
        /// <summary>
        /// XmlSerializer requires this parameterless constructor. It leaves the store path null, so
        /// Load sets the store path before calling AssignFileInfo.
        /// </summary>
        public MapFile() { }
        public MapFile(string mapstorepath)
        {
            _MapStorePath = mapstorepath;
        }

        /// <summary>
        /// Writes the public properties, including the relative paths, map settings, tab, type and
        /// fog flag, to the settings file. The settings file must already be assigned.
        /// </summary>
        public void Save() 
        { 
            XmlSerializer ser = new XmlSerializer(typeof(MapFile));
            TextWriter writer = new StreamWriter(SettingsFile().FullName);
            ser.Serialize(writer, this);
            writer.Close();
        }
        /// <summary>
        /// Rebuilds each FileInfo by joining the store path and the stored relative path as
        /// strings, with no separator added between them. A path that was never set gives a
        /// FileInfo for the store path alone.
        /// </summary>
        public void AssignFileInfo()
        {
            Path.Combine(_MapStorePath, BaseFilePath);
            _BaseFile = new FileInfo(string.Format(@"{0}{1}",_MapStorePath,BaseFilePath));
            _FogFile = new FileInfo(string.Format(@"{0}{1}", _MapStorePath, FogFilePath)); 
            _ArtFile = new FileInfo(string.Format(@"{0}{1}", _MapStorePath, ArtFilePath));
            _SettingsFile = new FileInfo(string.Format(@"{0}{1}", _MapStorePath, SettingsFilePath));
            _ThumbnailFile = new FileInfo(string.Format(@"{0}{1}", _MapStorePath, ThumbnailFilePath));
        }
        /// <summary>
        /// Deserializes the XML, then sets the store path and rebuilds the FileInfo objects. The
        /// reader is closed before the map is returned.
        /// </summary>
        public static MapFile Load(string mapstorepath, System.IO.FileInfo settingsfile)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MapFile));
            MapFile map;
            using (TextReader reader = new StreamReader(settingsfile.FullName))
                map = (MapFile)serializer.Deserialize(reader);
            map._MapStorePath = mapstorepath;
            map.AssignFileInfo();
            return map;
        }
        /// <summary>
        /// Creates a default map file with black fog
        /// </summary>
        public static MapFile CreateMap(string mapstorepath, FileInfo basefile, string maptab, MapFileType mapfiletype)
        {
            // The store path is set first, because every file setter below strips it.
            MapFile mf = new MapFile(mapstorepath);
            mf._MapTab = maptab;
            mf._MapFileType = mapfiletype;
            // File names come from the base path: C:\Maps\castle.png gives castle.png.xml for
            // settings, and castle_thumb.jpg, castle_fog.png and castle_art.png beside it.
            FileInfo fileinfo = new FileInfo(string.Format(@"{0}.xml", basefile.FullName));
            mf.SettingsFile(fileinfo);
            
            if (mf._MapFileType == MapFileType.Static)
            {
                //Still Map
                Image img = Image.FromFile(basefile.FullName);
                // Only Size comes from the image; zoom sizes, position and true north start empty
                // or zero.
                mf._MapSettings = new MapSettings() { Size = img.Size, TrueNorth = 0, ZoomSize = Size.Empty, ZoomSizeOneInch = Size.Empty, Position = Point.Empty };
                mf.BaseFile(basefile);            
                mf.ThumbnailFile(new FileInfo(string.Format(@"{0}{1}{2}", Path.ChangeExtension(basefile.FullName, null), _preThumb, @".jpg")));
                // An existing thumbnail is deleted first only in debug builds, while existing fog
                // and art files are deleted whenever they are present.
                if (Common.IsDebug())
                    if (mf.ThumbnailFile().Exists)
                        mf.ThumbnailFile().Delete();
                Bitmap thumbnail = ThumbnailMaker.ResizeImage(img, 140, 110, false);
                thumbnail.Save(mf.ThumbnailFile().FullName);
                // Refresh updates the cached FileInfo so that it reflects the file just written.
                mf.ThumbnailFile().Refresh();
                mf.FogFile(new FileInfo(string.Format(@"{0}{1}{2}", Path.ChangeExtension(basefile.FullName, null), _preFog, @".png")));
                if (mf.FogFile().Exists)
                    mf.FogFile().Delete();
                // The fog layer is fully black, so on the player screen none of the base shows
                // through at first.
                Bitmap imageFog = new Bitmap(img.Width, img.Height);
                System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, img.Width, img.Height);
                using (Graphics fog = Graphics.FromImage(imageFog))
                    fog.FillRectangle(Brushes.Black, rectangle);
                imageFog.Save(mf.FogFile().FullName, ImageFormat.Png);
                mf.ArtFile(new FileInfo(string.Format(@"{0}{1}{2}", Path.ChangeExtension(basefile.FullName, null), _preArt, @".png")));
                if (mf.ArtFile().Exists)
                    mf.ArtFile().Delete();
                // The art layer is a new 32-bit ARGB bitmap of the map size with nothing drawn on
                // it; GetMergedMap stretches it over the base.
                Bitmap imageArt = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb);
                imageArt.Save(mf.ArtFile().FullName, ImageFormat.Png);
                imageArt.Dispose();
                imageFog.Dispose();
                thumbnail.Dispose();
                // The source image is disposed last; Image.FromFile keeps the base file locked
                // until then.
                img.Dispose();
            }
            else if (mf._MapFileType == MapFileType.Animated)
            {
                // For a video, LibVLC plays the file silently and grabs one frame, which supplies
                // the thumbnail and the frame size.
                LibVLC libVLC = new LibVLC();
                Core.Initialize();
                var media = new Media(libVLC, new Uri(basefile.FullName));
                media.AddOption(":no-audio");
                var mediaPlayer = new MediaPlayer(media) { EnableHardwareDecoding = true, Fullscreen = false };
                mediaPlayer.Play();
                System.Threading.Thread.Sleep(25);
                string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.ChangeExtension(Guid.NewGuid().ToString(), ".jpg"));
                //Don't exit while loop if no snapshot is taken.  This may not be a video file then.
                bool snappedImage = false;
                // There are up to 25 snapshot attempts 25 ms apart, after a 25 ms start. This
                // gives the player about 650 ms to show a frame before the file is treated as
                // unreadable and an exception is thrown.
                for (int i = 0; i < 25; i++)
                {
                    System.Threading.Thread.Sleep(25);
                    snappedImage = mediaPlayer.TakeSnapshot(0, tempFile, 0, 0);
                    if (snappedImage)
                        break;
                }
                if (!snappedImage)
                {
                    media.Dispose();
                    mediaPlayer.Dispose();
                    libVLC.Dispose();
                    throw new Exception("Screenshot of animated map could not be created.");
                }
                // The video track is read before the media is disposed, and its width and height
                // become the map size.
                var videoTrack = mediaPlayer.Media.Tracks.FirstOrDefault(x => x.TrackType == TrackType.Video);
                media.Dispose();
                mediaPlayer.Dispose();
                libVLC.Dispose();

                mf._MapSettings = new MapSettings() 
                {
                    Size = new Size((int)videoTrack.Data.Video.Width, (int)videoTrack.Data.Video.Height), TrueNorth = 0,
                    ZoomSize = Size.Empty, ZoomSizeOneInch = Size.Empty, Position = Point.Empty 
                };
                mf.BaseFile(basefile);
                mf.ThumbnailFile(new FileInfo(string.Format(@"{0}{1}{2}", Path.ChangeExtension(basefile.FullName, null), _preThumb, @".jpg")));
                if (Common.IsDebug())
                    if(mf.ThumbnailFile().Exists)
                        mf.ThumbnailFile().Delete();
                // The snapshot image is disposed before File.Delete, because Image.FromFile holds
                // the temp file open until then.
                Image snapshot = Image.FromFile(tempFile);
                Bitmap thumbnail = ThumbnailMaker.ResizeImage(snapshot, 140, 110, false);
                thumbnail.Save(mf.ThumbnailFile().FullName);
                snapshot.Dispose();
                File.Delete(tempFile);
                mf.ThumbnailFile().Refresh();
                mf.FogFile(new FileInfo(string.Format(@"{0}{1}{2}", Path.ChangeExtension(basefile.FullName, null), _preFog, @".png")));
                if (mf.FogFile().Exists)
                    mf.FogFile().Delete();
                // Fog and art are sized from the video frame size, since there is no still image
                // to measure.
                Bitmap imageFog = new Bitmap(mf._MapSettings.Size.Width, mf._MapSettings.Size.Height);
                System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, mf._MapSettings.Size.Width, mf._MapSettings.Size.Height);
                using (Graphics fog = Graphics.FromImage(imageFog))
                    fog.FillRectangle(Brushes.Black, rectangle);
                imageFog.Save(mf.FogFile().FullName, ImageFormat.Png);
                mf.ArtFile(new FileInfo(string.Format(@"{0}{1}{2}", Path.ChangeExtension(basefile.FullName, null), _preArt, @".png")));
                if (mf.ArtFile().Exists)
                    mf.ArtFile().Delete();
                Bitmap imageArt = new Bitmap(mf._MapSettings.Size.Width, mf._MapSettings.Size.Height, PixelFormat.Format32bppArgb);
                imageArt.Save(mf.ArtFile().FullName, ImageFormat.Png);
                imageArt.Dispose();
                imageFog.Dispose();
                thumbnail.Dispose();
            }
            else if (mf._MapFileType == MapFileType.CouldNotDetermine)
            {
                // An undetermined type throws before Save, so nothing is written for it.
                throw new Exception("Unkown map file type: " + basefile.FullName);
            }


            //Save the file
            mf.Save();
            return mf;
        }
        /// <summary>
        /// Builds a new image the size of the base. The art layer is drawn on it at full strength,
        /// then the fog unless IsFogOff is set. Matrix33 scales alpha, so on the DM screen the fog
        /// is drawn at 70 % opacity, and an opaque black pixel lands at about 178 of 255; the
        /// player screen gets full opacity. The caller owns the returned image and must dispose it.
        /// </summary>
        public Image GetMergedMap(ScreenType screentype)
        {
            ColorMatrix cm = new ColorMatrix();
            ImageAttributes ia = new ImageAttributes();
            cm.Matrix33 = screentype == ScreenType.DMScreen ? .70f : 1.0f;
            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            System.Drawing.Image image = null;
            // Each layer is loaded through a stream closed right away, so the files are not left
            // locked and can be overwritten or rotated later; the base is copied into a new bitmap,
            // which needs no stream and can be drawn on even when the file has a palette.
            using (FileStream fs = new FileStream(_BaseFile.FullName, FileMode.Open, FileAccess.Read))
            using (Image layer = Image.FromStream(fs))
            {
                image = new Bitmap(layer);
            }
            Graphics graph = Graphics.FromImage(image);
            using (FileStream fs = new FileStream(_ArtFile.FullName, FileMode.Open, FileAccess.Read))
            using (Image layer = Image.FromStream(fs))
            {
                // Each layer is stretched to the base size, so a layer of a different size still
                // lines up at the corners.
                graph.DrawImage(layer, 0, 0, image.Width, image.Height);
            }
            if (!IsFogOff)
            {
                using (FileStream fs = new FileStream(_FogFile.FullName, FileMode.Open, FileAccess.Read))
                using (Image layer = Image.FromStream(fs))
                {
                    graph.DrawImage(layer
                        , new System.Drawing.Rectangle(0, 0, image.Width, image.Height)
                        , 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
                }
            }
            graph.Flush();
            graph.Dispose();
            ia.Dispose();
            return  image;
        }
        /// <summary>
        /// Passes base, fog, art and thumbnail through Common.RotateImage in that order.
        /// MapSettings is reset from the base image's Size, with true north, zoom and position
        /// cleared. Nothing is saved here, so Save must be called to keep the new settings.
        /// </summary>
        public void RotateMap()
        {
            //rotate the base + get settings
            using (Image image = Image.FromFile(_BaseFile.FullName))
            {
                Common.RotateImage(image, _BaseFile.FullName, image.RawFormat);
                _MapSettings = new MapSettings() { Size = image.Size, TrueNorth = 0, ZoomSize = Size.Empty, ZoomSizeOneInch = Size.Empty, Position = Point.Empty };
            }
            using (Image image = Image.FromFile(_FogFile.FullName))
            {
                Common.RotateImage(image, _FogFile.FullName, image.RawFormat);
            }
            using (Image image = Image.FromFile(_ArtFile.FullName))
            {
                Common.RotateImage(image, _ArtFile.FullName, image.RawFormat);
            }
            using (Image image = Image.FromFile(_ThumbnailFile.FullName))
            {
                Common.RotateImage(image, _ThumbnailFile.FullName, image.RawFormat);
            }
        }
        /// <summary>
        /// Newtonsoft writes only public members, so the private FileInfo properties and the store
        /// path are left out of this JSON.
        /// </summary>
        public override string ToString() => JsonConvert.SerializeObject(this);




    }
}
