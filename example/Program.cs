using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FogofDM;

namespace Example
{
    /// <summary>
    /// Creates a map from a file in a map folder, loads it again and shows what it holds.
    /// Usage: Example.exe mapfolder filename
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string store = Path.GetFullPath(args[0]).TrimEnd('/', '\\');
            FileInfo basefile = new FileInfo(Path.Combine(store, args[1]));
            MapFileType type = Common.IsFileVideo(basefile.Extension) ? MapFileType.Animated : MapFileType.Static;
            MapFile created = MapFile.CreateMap(store, basefile, "Example", type);
            MapFile map = MapFile.Load(store, created.SettingsFile());
            if (type == MapFileType.Static)
            {
                map.GetMergedMap(ScreenType.DMScreen).Save(Path.Combine(store, "dm_view.png"), ImageFormat.Png);
                map.GetMergedMap(ScreenType.PlayerScreen).Save(Path.Combine(store, "player_view.png"), ImageFormat.Png);
            }
            Console.WriteLine(map);
            foreach (Screen screen in Screen.AllScreens)
                Console.WriteLine(new MyScreen(screen));
        }
    }
}
