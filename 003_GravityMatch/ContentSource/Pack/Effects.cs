namespace GravityMatch.ContentPack
{
    static class Effects
    {
        public static void Write(string root)
        {
        }
    }
}
