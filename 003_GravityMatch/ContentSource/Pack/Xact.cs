namespace GravityMatch.ContentPack
{
    static class Xact
    {
        public static void Write(string root)
        {
        }
    }
}
