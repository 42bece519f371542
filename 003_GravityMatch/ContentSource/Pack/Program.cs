using System;
using System.IO;

namespace GravityMatch.ContentPack
{
    /// <summary>
    /// Writes the game's content into the folder given (003_GravityMatch/Content):
    /// dotnet run --project 003_GravityMatch/ContentSource/Pack -- 003_GravityMatch/Content
    /// The fonts are built by MonoGame's content builder instead (ContentSource/Fonts).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : "Content";
            Textures.Write(root);
            Models.Write(root);
            Effects.Write(root);
            Xact.Write(root);
            Console.WriteLine("Content written to " + Path.GetFullPath(root));
        }
    }
}
